/*
 * After a scene is deserialized, checks every Rigidbody2D under the deserialization root, inactive
 * ones included, and logs an error, with the body as context, for each non-static one that lacks a
 * Rigidbody2DSnapshot.
 */
using ZALVETIA.Serializer;
using UnityEngine;

namespace ZALVETIA.Snapshots
{
    public class DeserializedRigidbodiesSnapshotComponentChecker : MonoBehaviour
    {
        void Awake()
        {
            SceneDeserializer.CallOnSceneDeserialized(SceneDeserialized);
        }

        private void SceneDeserialized()
        {
            var go = CSSceneSerialization.GetDeserializationRootObject();
            // Without a root object the check is skipped.
            if (!go)
                return;

            var rbs = go.GetComponentsInChildren<Rigidbody2D>(true);
            foreach (var rb in rbs)
            {
                if (rb.bodyType != RigidbodyType2D.Static && rb.GetComponent<Rigidbody2DSnapshot>() == null)
                    Debug.LogError("Non static rigidbody found without Rigidbody2DSnapshot component on it!", rb);
            }
        }
    }
}
