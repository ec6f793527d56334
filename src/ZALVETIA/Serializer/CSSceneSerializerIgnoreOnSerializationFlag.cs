/*
 * Empty marker component; only whether a GameObject carries it can matter.
 */
using UnityEngine;

namespace ZALVETIA.Serializer {
    public class CSSceneSerializerIgnoreOnSerializationFlag : MonoBehaviour {

    }
}
