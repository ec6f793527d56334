// Stand-in for UnityEngine.Material: its float and vector properties, kept by name; a copy
// (new Material(source)) starts with the source's values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            foreach (var pair in source.properties)
                properties[pair.Key] = pair.Value;
        }

        public void SetFloat(string name, float value) => properties[name] = value;

        public float GetFloat(string name) => properties.TryGetValue(name, out var value) ? (float)value : 0f;

        public void SetVector(string name, Vector4 value) => properties[name] = value;

        public Vector4 GetVector(string name) => properties.TryGetValue(name, out var value) ? (Vector4)value : default;
    }
}
