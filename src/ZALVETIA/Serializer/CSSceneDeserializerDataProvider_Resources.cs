/*
 * Loads a scene's raw data as a TextAsset from Unity's Resources folders, polling the asynchronous
 * request until it is done.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZALVETIA.Serializer {
    public class CSSceneDeserializerDataProvider_Resources : ACSSceneDeserializerDataProvider {
        [SerializeField]
        private bool log = true;
        [SerializeField]
        private string resourcesSubPath = "Project/SerializedScenes/";
        public override string PathMeta => resourcesSubPath;

        protected override async Task<byte[]> LoadRawSceneData (string sceneName) {
            // With the default sub path and scene "Forest", the concatenation gives
            // "Project/SerializedScenes//Forest", and the Replace folds it to
            // "Project/SerializedScenes/Forest".
            var sceneDataPath = resourcesSubPath + "/" + sceneName;
            sceneDataPath = sceneDataPath.Replace("//","/");
            if(log) {
                Debug.Log("[CSSceneDeserializerDataProvider_Resources]: Reading sceneData-file " + sceneName.Quoted() + " from path " + sceneDataPath.Quoted());
            }
            var loader = Resources.LoadAsync<TextAsset>(sceneDataPath);
            // Task.Yield returns control between checks, so the wait never blocks the caller; the
            // loop ends only once the request reports isDone.
            while(!loader.isDone) {
                await Task.Yield();
            }
            // If no TextAsset exists at the path, the cast gives null and reading bytes throws.
            return (loader.asset as TextAsset).bytes;
        }
    }
}
