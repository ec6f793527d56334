using ZALVETIA.GameSDK.Profiles;

namespace ZALVETIA.GameSDK.DataProfile
{
    /// <summary>
    /// The player's options as stored in the profile's "GameOptions" section. The field initialisers
    /// are the defaults of a new profile; a preset name of null lets the managers pick the
    /// platform's default.
    /// </summary>
    [ProtoBufHeader("1")]
    public class SerializedOptions
    {
        public float effectVolume = 1f;
        public float musicVolume = 1f;
        public float voiceVolume = 1f;
        public float digitalCursorSensitivity = 1f;
        public float digitalPanSensitivity = 1f;
        public float digitalZoomSensitivity = 1f;
        public bool showNotifications = true;
        public bool tutorialsEnabled = true;
        public string postFXPreset;
        public string aASetting;
        public string shadowPreset;
        public string fpsPreset;
    }
}
