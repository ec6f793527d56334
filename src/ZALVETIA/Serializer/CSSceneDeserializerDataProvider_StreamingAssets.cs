/*
 * Reads a scene's raw data as a ".bytes" file under the streaming assets folder through the
 * project's file system layer and returns the Data of the result.
 */
using System;
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using ZALVETIA.FileSystem;
using UnityEngine;

namespace ZALVETIA.Serializer {
    public class CSSceneDeserializerDataProvider_StreamingAssets : ACSSceneDeserializerDataProvider {
        [SerializeField]
        private string scenesDataStreamingAssetsSubPath = "Project/SerializedScenes/";
        /// <summary>
        /// Off by default; when set, each read logs the scene name and the final path.
        /// </summary>
        [SerializeField]
        private bool log = false;
        
        public override string PathMeta => scenesDataStreamingAssetsSubPath;

        protected override async Task<byte[]> LoadRawSceneData (string sceneName) {
            // For a root "/data", the default sub path and scene "Forest", this builds
            // "/data/Project/SerializedScenes//Forest.bytes"; the folding below leaves
            // "/data/Project/SerializedScenes/Forest.bytes".
            var sceneDataPath = Application.streamingAssetsPath + "/"+ scenesDataStreamingAssetsSubPath + "/" + sceneName +".bytes";
            // This folds every "//" after the streaming assets root, so a root with a scheme
            // ("jar:file://...") stays whole.
            sceneDataPath = Application.streamingAssetsPath + sceneDataPath.Substring(Application.streamingAssetsPath.Length).Replace("//","/");
            if(log) {
                Debug.Log("[CSSceneDeserializerDataProvider_StreamingAssets]: Reading sceneData-file " + sceneName.Quoted() + " from path " + sceneDataPath.Quoted());
            }
            return (await FileSystem.FileSystem.ReadAllBytes(sceneDataPath)).Data;
        }
    }
}
