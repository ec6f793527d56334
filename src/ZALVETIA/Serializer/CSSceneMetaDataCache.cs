/*
 * Caches scene metadata per scene name in a static dictionary and starts each load through the
 * singleton's scene loader on the first request. The callback overload returns cached data at
 * once, or else queues the callback on the entry. The awaitable overload polls until the entry
 * reports loaded. An entry is added before its load starts, so later requests during that load
 * reuse it instead of starting another. A null result removes the entry afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using ZALVETIA.Serializer;
using UnityEngine;

namespace ZALVETIA.Serializer {
    public class CSSceneMetaDataCache : SingletonInitializationBehaviour<CSSceneMetaDataCache> {
        
        static Dictionary<string, MetaContainer> metaCache = new Dictionary<string, MetaContainer>();

        /// <summary>
        /// Returns the list when it is already loaded, and otherwise returns null. delayedLoaded is
        /// then called with the scene name and the list once the load finishes, or with null if the
        /// load failed.
        /// </summary>
        public static List<KeyValuePair<string,string>> GetMetaData(string sceneName, Action<string,List<KeyValuePair<string,string>>> delayedLoaded) {
            if(metaCache.TryGetValue(sceneName, out var meta)) {
                if(meta.loaded) {
                    return metaCache[sceneName].data;
                } else {
                    if(delayedLoaded!=null) {
                        // Each request made during a pending load adds its callback, so three such
                        // requests produce three calls when Loaded fires.
                        meta.callbackCache += delayedLoaded;
                    }
                    return null;
                }
            } else {
                meta = new MetaContainer() {sceneName = sceneName};
                metaCache.Add(sceneName, meta);
                instance.cSSceneLoader.LoadSceneMeta(sceneName, (result) => {
                    meta.data = result;
                    // A failed load leaves no entry, so a later request loads again.
                    if(result==null) metaCache.Remove(sceneName);
                    meta.Loaded();
                });
            }

            // The callback is added only after the load is started. If that load already finished
            // synchronously, loaded is true, so the data is returned directly and the callback is
            // not queued.
            if(!meta.loaded && delayedLoaded!=null) {
                meta.callbackCache += delayedLoaded;
            }

            return meta.data;
        }

        /// <summary>
        /// Waits frame by frame until the entry is loaded; a failed load gives null.
        /// </summary>
        public static async Task<List<KeyValuePair<string,string>>> GetMetaData(string sceneName) {
            // Only the first request for a scene starts a load; later callers find the entry and
            // just poll its flag.
            if(!metaCache.TryGetValue(sceneName, out var meta)) {
                meta = new MetaContainer() {sceneName = sceneName};
                metaCache.Add(sceneName, meta);
                instance.cSSceneLoader.LoadSceneMeta(sceneName, (result) => {
                    meta.data = result;
                    // A failed load leaves no entry, so a later request loads again.
                    if(result==null) metaCache.Remove(sceneName);
                    meta.Loaded();
                });
            }

            // There is no timeout here: the loop waits only on the loaded flag, which Loaded sets.
            while(!meta.loaded) {
                await Task.Yield();
            }

            return meta.data;
        }
        
        

        /// <summary>
        /// Read through the singleton instance, so that instance must exist before the first
        /// uncached request.
        /// </summary>
        [SerializeField]
        private CSSceneLoader cSSceneLoader;

        /// <summary>
        /// One cache entry. Loaded fires the queued callbacks with the data and then drops them, so
        /// each callback runs once.
        /// </summary>
        public class MetaContainer {
            public string sceneName;
            public bool loaded;
            public List<KeyValuePair<string,string>> data;
            public event Action<string,List<KeyValuePair<string,string>>> callbackCache;

            internal void Loaded() {
                // The flag is set before the callbacks run, so a callback that reads the entry
                // already sees it as finished.
                loaded = true;
                callbackCache?.Invoke(sceneName, data);
                callbackCache = null;
                
            }
        }
    }
}
