using System;
using UnityEngine;

namespace GALDAVIA.StimulusSystem
{
    /// <summary>
    /// A sound that AI agents can hear: its volume is the base volume times every external
    /// multiplicator (e.g. the speed of the impact that made it).
    /// </summary>
    public class AudioStimulus_Source : MonoBehaviour
    {
        [SerializeField]
        private float volume = 1f;

        public Func<float> ExternalVolumeMultiplicatorEvaluator;

        public float Volume
        {
            get
            {
                float result = volume;
                if (ExternalVolumeMultiplicatorEvaluator != null)
                {
                    foreach (Func<float> evaluator in ExternalVolumeMultiplicatorEvaluator.GetInvocationList())
                    {
                        result *= evaluator();
                    }
                }
                return result;
            }
        }
    }
}
