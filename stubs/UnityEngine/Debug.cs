// Stand-in for UnityEngine.Debug: the engine's log, written to the console.
using System;

namespace UnityEngine
{
    public class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }
}
