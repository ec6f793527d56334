/*
 * Listener contract with two notifications, each receiving a playing flag.
 */
namespace ZALVETIA.Serializer {
    public interface ICSSceneDeserializationListener {
        void OnSceneDeserialized(bool playing);
        void OnObjectDeserialized(bool playing);
    }
}
