/*
 * Component that stores a prefab name on a GameObject. MarkAsPrefabInstance reuses an existing
 * component on that object instead of adding a second one, and always overwrites the stored name.
 */
using UnityEngine;

namespace ZALVETIA.Serializer {
    public class CSSceneSerializerRuntimePrefabInstance : MonoBehaviour {
        public string prefabSourceName {get;set;} = "";
        public static CSSceneSerializerRuntimePrefabInstance MarkAsPrefabInstance(GameObject gameObject, string prefabName) {
            var instance = gameObject.GetComponent<CSSceneSerializerRuntimePrefabInstance>();
            if(instance==null) {
                instance = gameObject.AddComponent<CSSceneSerializerRuntimePrefabInstance>();
            }
            
            instance.prefabSourceName = prefabName;
            return instance;
        }
    }
}
