using System.Collections.Generic;
using ZALVETIA.GameSDK.Profiles;
using UnityEngine;

namespace ZALVETIA.Serializer {
    /// <summary>
    /// Anything that holds saved prefabs: the scene itself for its top-level prefabs, and each
    /// saved prefab for the prefabs nested under it.
    /// </summary>
    public interface IPrefabsDataProvider {
        List<SceneDataPrefab> sceneDataPrefabs { get; }
    }

    /// <summary>
    /// The model of a serialized scene file (after its SceneDataHeader): the top-level prefabs
    /// placed under the deserialization root.
    /// </summary>
    [ProtoBufHeader("1")]
    public class SceneData : IPrefabsDataProvider {
        public List<SceneDataPrefab> sceneDataPrefabs { get; } = new List<SceneDataPrefab>();
    }

    /// <summary>
    /// One placed prefab: prefabName may carry grouping objects in front ("Animals/Hunter"),
    /// rotation is in Euler degrees, all three transform values are local to the parent.
    /// </summary>
    public class SceneDataPrefab : IPrefabsDataProvider {
        public string prefabName;
        public string displayName;
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 scale;
        public List<SceneDataPrefabComponent> prefabComponentsWithSerializedFields = new List<SceneDataPrefabComponent>();
        public List<SceneDataPrefab> sceneDataPrefabs { get; } = new List<SceneDataPrefab>();
    }

    /// <summary>
    /// The saved members of one component, found by internalComponentPath: the path from the
    /// prefab root ("/" or "/Child/Sub/"), the full type name and the component's optional
    /// "/postfix".
    /// </summary>
    public class SceneDataPrefabComponent {
        public string internalComponentPath;
        public List<SceneDataPrefabComponentField> serializedComponentFields = new List<SceneDataPrefabComponentField>();
    }

    /// <summary>
    /// One saved member: the internalID of its SerializeDataWithScene or
    /// SerializeReferenceWithScene attribute and its value as UnitySerializer bytes.
    /// </summary>
    public class SceneDataPrefabComponentField {
        public int internalFieldID;
        public byte[] fieldData;
    }
}
