// Stand-in for UnityEngine.AssetBundle (with AssetBundleCreateRequest and AssetBundleRequest): bundles of
// assets by file path. The host puts the assets of a bundle file there with Add; loads are done by the next frame,
// an unknown file gives a null bundle and an unknown asset a null asset.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        private static readonly Dictionary<string, Dictionary<string, Object>> files = new Dictionary<string, Dictionary<string, Object>>();

        private Dictionary<string, Object> assets;

        /// <summary>Host side: an asset named assetName in the bundle file at path.</summary>
        public static void Add(string path, string assetName, Object asset)
        {
            if (!files.TryGetValue(path, out var bundle))
                files[path] = bundle = new Dictionary<string, Object>();
            bundle[assetName] = asset;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            if (!files.TryGetValue(path, out var bundle))
            {
                Debug.LogError($"Unable to open archive file: {path}");
                return new AssetBundleCreateRequest(null);
            }
            return new AssetBundleCreateRequest(new AssetBundle { assets = bundle, name = System.IO.Path.GetFileName(path) });
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object =>
            new AssetBundleRequest(assets.TryGetValue(name, out var asset) ? asset as T : null);
    }

    public partial class AssetBundleCreateRequest
    {
        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            assetBundle = bundle;
        }

        private readonly int frame = Time.frameCount;

        public bool isDone => Time.frameCount > frame;

        public AssetBundle assetBundle { get; }
    }

    public partial class AssetBundleRequest
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
        }

        private readonly int frame = Time.frameCount;

        public bool isDone => Time.frameCount > frame;

        public Object asset { get; }
    }
}
