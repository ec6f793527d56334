// Stand-in for UnityEngine.ScriptableObject: an asset object of the game's own data, made with CreateInstance.
using System;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }
}
