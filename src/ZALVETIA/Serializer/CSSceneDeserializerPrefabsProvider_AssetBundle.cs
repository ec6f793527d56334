/*
 * Provides prefabs by loading a GameObject asset of the given name from a configured asset bundle,
 * and can log each request first.
 */
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using UnityEngine;

namespace ZALVETIA.Serializer {
    public class CSSceneDeserializerPrefabsProvider_AssetBundle : ACSSceneDeserializerPrefabsProvider {
        [SerializeField]
        private string assetBundleName = "serializableScenePrefabs";
        [SerializeField]
        private bool log = false;
        public override async Task<GameObject> LoadPrefab (string prefabName) {
            if(log) {
                Debug.Log("[CSSceneDeserializerPrefabsProvider_AssetBundle] Started loading prefab "  + prefabName.Quoted() + " from bundle " + assetBundleName.Quoted());
            }
            // The awaited result is returned as it is; what a missing prefab yields is up to the
            // asset bundle loader.
            return await AssetLoader_AssetBundle.Load<GameObject>(assetBundleName, prefabName);
        }
    }
}
