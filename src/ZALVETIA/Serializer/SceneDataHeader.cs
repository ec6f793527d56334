using ZALVETIA.GameSDK.Profiles;

namespace ZALVETIA.Serializer {
    /// <summary>
    /// The header in front of a scene data file: the shared header (version, the scene's
    /// key/value metadata) that CSSceneMetaDataCache reads without the scene.
    /// </summary>
    public class SceneDataHeader : ProtoBufHeader {
        public SceneDataHeader(ProtoBufHeaderAttribute attribute) : base(attribute) { }
    }
}
