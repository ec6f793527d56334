using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace ZALVETIA.Essentials {
    /// <summary>
    /// Loads assets from the asset bundles in the streaming assets folder. A bundle is opened once
    /// and kept open, since the engine refuses to open a bundle a second time.
    /// </summary>
    public static class AssetLoader_AssetBundle {
        private static readonly Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Null when the bundle or the asset is missing.
        /// </summary>
        public static async Task<T> Load<T>(string bundleName, string assetName) where T : Object {
            var path = Path.Combine(Application.streamingAssetsPath, bundleName);
            if (!loadedBundles.TryGetValue(path, out var bundle)) {
                var bundleRequest = AssetBundle.LoadFromFileAsync(path);
                while (!bundleRequest.isDone) {
                    await Task.Yield();
                }
                bundle = bundleRequest.assetBundle;
                if (bundle == null) {
                    return null;
                }
                loadedBundles[path] = bundle;
            }

            var assetRequest = bundle.LoadAssetAsync<T>(assetName);
            while (!assetRequest.isDone) {
                await Task.Yield();
            }
            return assetRequest.asset as T;
        }
    }
}
