/*
 * Data provider that loads nothing in this form: every request logs an error and yields null
 * instead of scene bytes.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZALVETIA.Serializer {
    public class CSSceneDeserializerDataProvider_AssetDatabase : ACSSceneDeserializerDataProvider {
        [SerializeField]
        private bool log = true;
        [SerializeField]
        private string scenesDataAssetPath = "/StreamingAssets/Project/SerializedScenes/";
        /// <summary>
        /// The configured path is exposed only through PathMeta.
        /// </summary>
        public override string PathMeta => scenesDataAssetPath;

        /// <summary>
        /// The method has no await, so the task completes at once with a null byte array.
        /// </summary>
        protected override async Task<byte[]> LoadRawSceneData (string sceneName) {
            Debug.LogError("[CSSceneDeserializerDataProvider_AssetDatabase] Loading data from Asset-Database is not supported outside Unity-Editor!");
            return null;
        }
    }
}
