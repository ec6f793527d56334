using System;
using UnityEngine;

namespace GALDAVIA.StimulusSystem
{
    /// <summary>
    /// The senses of an AI entity: a sound heard within its volume times the hearing range alerts it.
    /// </summary>
    public class StimulusAgent : MonoBehaviour
    {
        [SerializeField]
        private float hearingRange = 5f;

        public event Action Alerted;

        /// <summary>
        /// Tells the agent of a sound; false when it was too far to be heard.
        /// </summary>
        public bool Hear(AudioStimulus_Source source)
        {
            if (Vector2.Distance(source.transform.position, transform.position) > source.Volume * hearingRange)
            {
                return false;
            }
            Alerted?.Invoke();
            return true;
        }
    }
}
