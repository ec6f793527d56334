// Stand-in for UnityEngine.Resources: the assets of the project's Resources folders, by path without extension.
// The host puts them there with Add; a load is done by the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host side: an asset of the Resources folder at path.</summary>
        public static void Add(string path, Object asset) => assets[path] = asset;

        public static ResourceRequest LoadAsync<T>(string path) where T : Object =>
            new ResourceRequest(assets.TryGetValue(path, out var asset) ? asset as T : null);
    }

    public partial class ResourceRequest
    {
        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
        }

        private readonly int frame = Time.frameCount;

        public bool isDone => Time.frameCount > frame;

        public Object asset { get; }
    }
}
