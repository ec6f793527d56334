// Stand-in for UnityEngine.AnimationCurve, Keyframe and WrapMode: a curve through its keys, cubic
// Hermite between two keys with their tangents, clamped outside the first and last key.
using System;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
        public int tangentMode;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public WrapMode preWrapMode { get; set; }

        /// <summary>Keys stay sorted by time; returns the index of the added key.</summary>
        public int AddKey(Keyframe key)
        {
            // A key whose time equals an existing key's is inserted after it and its index
            // returned; Unity rejects such a key and returns -1.
            var index = Array.FindIndex(keys, k => k.time > key.time);
            if (index < 0)
                index = keys.Length;
            var list = new System.Collections.Generic.List<Keyframe>(keys);
            list.Insert(index, key);
            keys = list.ToArray();
            return index;
        }

        public WrapMode postWrapMode { get; set; }

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0f;
            // Wrap modes are ignored: outside the keys this clamps, where Unity loops or
            // ping-pongs for those modes.
            if (time <= keys[0].time)
                return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
            {
                if (time > keys[i].time)
                    continue;
                var k0 = keys[i - 1];
                var k1 = keys[i];
                var dt = k1.time - k0.time;
                var t = (time - k0.time) / dt;
                var t2 = t * t;
                var t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * k0.outTangent * dt
                       + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
