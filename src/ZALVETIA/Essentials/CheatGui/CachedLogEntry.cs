/*
 * Holds one captured Unity log entry and builds, once, the text to display for it.
 */
using UnityEngine;

namespace ZALVETIA.Essentials.CheatGui
{
    public class CachedLogEntry
    {
        public string logMessage;
        public string stackTrace;
        public LogType logMessageType;
        public string cachedText;
        public int cachedHeight;

        /// <summary>
        /// Call this again after changing the fields. Errors, exceptions and warnings get a prefix
        /// and a tabbed stack trace line, asserts get only a prefix, and plain logs show the bare
        /// message. cachedHeight is not set here.
        /// </summary>
        public void BuildDisplay()
        {
            switch (logMessageType)
            {
                case LogType.Assert:
                    cachedText = "Assert: " + logMessage;
                    break;
                case LogType.Error:
                    cachedText = "Error: " + logMessage + "\n\tStacktrace:" + stackTrace;
                    break;
                case LogType.Exception:
                    cachedText = "Exception: " + logMessage + "\n\tStacktrace:" + stackTrace;
                    break;
                case LogType.Log:
                    cachedText = logMessage;
                    break;
                case LogType.Warning:
                    cachedText = "Warning: " + logMessage + "\n\tStacktrace:" + stackTrace;
                    break;
            }
        }
    }
}
