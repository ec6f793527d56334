using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// Counts requests for a high frame rate (e.g. while an animation plays). While at least one is
    /// open the target frame rate is <see cref="Config_Essentials.highFPSEval"/>; when the last one
    /// ends the frame rate from before is restored.
    /// </summary>
    public static class FrameRateController
    {
        private static int requests;
        private static int frameRateBefore;

        /// <summary>
        /// Number of open requests
        /// </summary>
        public static int HighFPSRequests => requests;

        public static void BeginRequestHighFPS()
        {
            if (requests++ == 0)
                frameRateBefore = Application.targetFrameRate;
            Application.targetFrameRate = Config_Essentials.highFPSEval();
        }

        public static void EndRequestHighFPS()
        {
            if (requests == 0)
            {
                Debug.LogError("[FrameRateController] EndRequestHighFPS without BeginRequestHighFPS");
                return;
            }
            if (--requests == 0)
                Application.targetFrameRate = frameRateBefore;
        }
    }
}
