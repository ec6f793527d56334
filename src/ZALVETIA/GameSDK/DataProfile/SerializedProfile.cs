using ZALVETIA.GameSDK.Profiles;

namespace ZALVETIA.GameSDK.DataProfile
{
    /// <summary>
    /// The savegame file's model: profileData is the UnitySerializer stream of the profile's
    /// sections (one byte blob per handler id).
    /// </summary>
    [ProtoBufHeader("1")]
    public class SerializedProfile
    {
        public byte[] profileData;
    }
}
