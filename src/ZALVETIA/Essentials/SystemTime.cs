using System;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// A extended wrapper for DateTime functions
    /// </summary>
    public static class SystemTime
    {
        /// <summary>
        /// Returns the current Time of the System
        /// </summary>
        public static double time => DateTime.Now.Ticks * 0.0000001;

        /// <summary>
        /// Returns the amount of time passed since the passed Time.
        /// </summary>
        /// <param name="dateTime">Time of Origin, local or UTC as its Kind says</param>
        /// <returns>Time difference to now in seconds</returns>
        public static double timeSince(DateTime dateTime) => (DateTime.UtcNow.Ticks - dateTime.ToUniversalTime().Ticks) * 0.0000001;

        /// <summary>
        /// Captured when the class is first touched, so "launch" means the first use of SystemTime,
        /// not process start.
        /// </summary>
        private static double _timeAtLaunch = time;
        /// <summary>
        /// Returns the amount of time passed since launch/startup of the PlayerObject.
        /// </summary>
        public static double timeSinceLaunch => time - _timeAtLaunch;
    }
}
