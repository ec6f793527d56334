using System;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// The framework's settings, set on the object in the start scene.
    /// </summary>
    public class Config_Essentials : SingletonInitializationBehaviour<Config_Essentials>
    {
        [SerializeField] private bool debugBuild;
        [SerializeField] private bool detailedProfiling;
        [SerializeField] private string applicationVersion = "1.0";

        /// <summary>
        /// The frame rate asked for while something requests a high frame rate (FrameRateController).
        /// </summary>
        public static Func<int> highFPSEval = () => 60;

        public static bool DebugBuild => DoesSingletonInstanceExist(false) && instance.debugBuild;

        public static bool DetailedProfiling => DoesSingletonInstanceExist(false) && instance.detailedProfiling;

        public string ApplicationVersion => applicationVersion;
    }
}
