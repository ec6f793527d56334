/*
 * ScriptableObject that holds the data and prefab providers set in the inspector. It passes both
 * providers to the deserializer to load a scene, or asks the data provider for a scene's metadata.
 * On every scene load it initializes the prefabs provider before deserialization is started.
 */
using ZALVETIA.Essentials;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVETIA.Serializer {
    public class CSSceneLoader : ScriptableObject {

        [SerializeField]
        private ACSSceneDeserializerDataProvider runtimeSceneDataProvider;
        [SerializeField]
        private ACSSceneDeserializerPrefabsProvider runtimePrefabsProvider;

        public void LoadScene(string name, Action onDone = null, Action onError = null) {
            
            var prefabsProvider = GetPrefabsProvider();
            var dataProvider = GetDataProvider();

            // Runs on every LoadScene before the deserializer is called; the AssetDatabase
            // provider, for example, clears its shared path list and cache here.
            prefabsProvider.Initialize();

            // The callbacks go straight to the deserializer, and this class invokes neither of
            // them itself.
            CSSceneDeserializer.DeserializeAsync(name, dataProvider, prefabsProvider, onDone, onError);
        }

        /// <summary>
        /// async void: an exception thrown while loading cannot be caught by the caller; onDone
        /// still gets null then. Nothing loads when onDone is null.
        /// </summary>
        public async void LoadSceneMeta(string name, Action<List<KeyValuePair<string,string>>> onDone = null) {
            if(onDone!=null) {
                List<KeyValuePair<string,string>> res = null;
                try {
                    res = await GetDataProvider().LoadSceneMetaData(name);
                } finally {
                    onDone(res);
                }
            }
        }
        

        /// <summary>
        /// Both getters return the serialized fields as set, so an unassigned provider comes back
        /// as null.
        /// </summary>
        private ACSSceneDeserializerPrefabsProvider GetPrefabsProvider() {
            return runtimePrefabsProvider;
        }

        private ACSSceneDeserializerDataProvider GetDataProvider() {
            return runtimeSceneDataProvider;
        }
    }
}
