// Stand-in for UnityEngine.AnimationCurve: a list of keys and the two wrap modes, as UnitySerializer calls them.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AnimationCurve
    {
        private readonly List<Keyframe> keyList = new List<Keyframe>();

        public Keyframe[] keys => keyList.ToArray();
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }

        /// <summary>Keys stay sorted by time; returns the index of the added key.</summary>
        public int AddKey(Keyframe key)
        {
            int index = keyList.FindIndex(k => k.time > key.time);
            if (index < 0) index = keyList.Count;
            keyList.Insert(index, key);
            return index;
        }
    }
}
