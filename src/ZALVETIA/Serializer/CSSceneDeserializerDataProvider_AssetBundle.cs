/*
 * Loads a scene's raw data from a named asset bundle as the bytes of a TextAsset, looked up by the
 * scene name with any path removed.
 */
using System;
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using UnityEngine;

namespace ZALVETIA.Serializer {
    public class CSSceneDeserializerDataProvider_AssetBundle : ACSSceneDeserializerDataProvider {
        [SerializeField]
        private string sceneDataAssetBundleName = "serializedscenesdata";
        /// <summary>
        /// The bundle name doubles as this provider's location text.
        /// </summary>
        public override string PathMeta => sceneDataAssetBundleName;

        protected override async Task<byte[]> LoadRawSceneData (string sceneName) {
            // Only the part after the last '/' is kept, so "Levels/Forest" becomes "Forest"; a
            // name without a slash is used unchanged.
            var lastSlashIndex = sceneName.LastIndexOf('/');
            if(lastSlashIndex != -1) {
                sceneName = sceneName.Substring(lastSlashIndex + 1);
            }
            Debug.Log("[CSSceneDeserializerDataProvider_AssetBundle]: Reading sceneData-file " + sceneName.Quoted() + " from AssetBundle " + sceneDataAssetBundleName.Quoted());
            return (await AssetLoader_AssetBundle.Load<TextAsset>(sceneDataAssetBundleName, sceneName)).bytes;
        }
    }
}
