// Stand-in for UnityEngine.Shader's global properties: the values set, kept by name (Globals).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// The global shader values set so far, by name (a Color, Vector4 or float).
        /// </summary>
        public static Dictionary<string, object> Globals { get; } = new Dictionary<string, object>();

        public static void SetGlobalColor(string name, Color value) => Globals[name] = value;

        public static void SetGlobalVector(string name, Vector4 value) => Globals[name] = value;

        public static void SetGlobalFloat(string name, float value) => Globals[name] = value;
    }
}
