/*
 * Prefabs provider that keeps a static list of prefab asset paths and a static name-to-prefab
 * cache, and Initialize resets both. LoadPrefab itself logs an error and returns null, so it never
 * produces a prefab. Because both collections are static, every instance of the provider shares
 * them and every Initialize call resets them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using System;
using System.IO;
using System.Linq;

namespace ZALVETIA.Serializer {
    public class CSSceneDeserializerPrefabsProvider_AssetDatabase : ACSSceneDeserializerPrefabsProvider {
        [SerializeField]
        private string AssetDatabasePathToPrefabs = "AssetBundles/SerializableScenePrefabs/";
        private static List<string> prefabAssetPaths = new List<string>();
        private static Dictionary<string,GameObject> prefabsCache = new Dictionary<string, GameObject>();
        
        /// <summary>
        /// The path list is rebuilt first, then the cache is emptied. This affects the state seen
        /// by all instances.
        /// </summary>
        public override void Initialize() {
            RefreshPrefabAssetPaths();
            prefabsCache.Clear();

        }

        public override async Task<GameObject> LoadPrefab(string prefabName) {
            Debug.LogError("Loading prefab from Asset-Database is not supported outside Unity-Editor!");
            return null;
        }

        private void RefreshPrefabAssetPaths() {
            prefabAssetPaths.Clear();
            var assetPaths = new string[0];
            foreach (var path in assetPaths)
            {
                // A path qualifies only if it contains the configured folder text anywhere and
                // ends in ".prefab"; for example
                // "Assets/AssetBundles/SerializableScenePrefabs/Tree.prefab" matches.
                if(path.Contains(AssetDatabasePathToPrefabs))
                    if(path.EndsWith(".prefab"))
                    prefabAssetPaths.Add(path);
            }
        }

        /// <summary>
        /// Compares the whole file name, extension included, case-sensitively. So "Tree.prefab"
        /// matches and "Tree" does not. It returns the first match in list order, or null when
        /// nothing matches.
        /// </summary>
        private string GetPrefabAssetPath(string prefabName) {
            if(prefabAssetPaths==null) {
                return null;
            }
            for (int i = 0; i < prefabAssetPaths.Count; i++) {
                var path = prefabAssetPaths[i];
                if(Path.GetFileName(path).Equals(prefabName)) {
                    return path;
                }
            }
            return null;
        }
    }
}
