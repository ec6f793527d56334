/*
 * On Awake, applies one stack trace mode per Unity log type, each set in the inspector and
 * defaulting to ScriptOnly.
 */
using UnityEngine;

namespace ZALVETIA.Essentials
{
    public class SetStackTraceLogType : MonoBehaviour
    {
        [SerializeField] private StackTraceLogType error = StackTraceLogType.ScriptOnly;
        [SerializeField] private StackTraceLogType assert = StackTraceLogType.ScriptOnly;
        [SerializeField] private StackTraceLogType warning = StackTraceLogType.ScriptOnly;
        [SerializeField] private StackTraceLogType log = StackTraceLogType.ScriptOnly;
        [SerializeField] private StackTraceLogType exception = StackTraceLogType.ScriptOnly;

        private void Awake()
        {
            // These settings apply to the whole application, not to this object; with several
            // instances, the last one to run Awake decides.
            Application.SetStackTraceLogType(LogType.Error, error);
            Application.SetStackTraceLogType(LogType.Assert, assert);
            Application.SetStackTraceLogType(LogType.Warning, warning);
            Application.SetStackTraceLogType(LogType.Log, log);
            Application.SetStackTraceLogType(LogType.Exception, exception);
        }
    }
}
