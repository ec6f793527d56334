// Stand-in for UnityEngine.Animator: plays nothing; it keeps its controller and the triggers set on it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized] private readonly HashSet<string> triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>
        /// The triggers set and not reset.
        /// </summary>
        public IReadOnlyCollection<string> SetTriggers => triggers;

        public void SetTrigger(string name) => triggers.Add(name);

        public void ResetTrigger(string name) => triggers.Remove(name);

        public void Update(float deltaTime)
        {
        }
    }
}
