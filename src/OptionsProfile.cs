/*
 * Holds the game's option values in one SerializedOptions object and converts it to and from bytes
 * for the profile system through ProtoBufModelsSerializer. CreateInitialProfile or Deserialize has
 * to run before any property is read, because every stored property reads serializedOptions
 * directly. Each setter compares the new value with the stored one and calls SetChanged only when
 * they differ, so writing an unchanged value raises no change. A failed deserialization falls back
 * to a fresh SerializedOptions, while a failed serialization is only logged.
 */
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;
using ZALVETIA.GameSDK.DataProfile;
using ZALVETIA.GameSDK.Profiles;
using UnityEngine;

public class OptionsProfile : AProfileDataHandler
{
    /// <summary>
    /// Single backing object for every stored property. CreateInitialProfile and Deserialize
    /// replace it as a whole rather than editing its fields.
    /// </summary>
    private SerializedOptions serializedOptions;

    public override string ProfileDataHandlerId
    {
        // A constant, so every instance of this handler reports the same id.
        get { return "GameOptions"; }
    }

    /// <summary>
    /// Values come from SerializedOptions' own field defaults. SetChanged is not called here,
    /// unlike the property setters.
    /// </summary>
    public override void CreateInitialProfile()
    {
        Debug.Log("[OptionsProfile] No OptionsProfile exists. Creating initial profile!");
        serializedOptions = new SerializedOptions();
    }

    public override void ClearData()
    {
    }

    public override void Deserialize(byte[] data)
    {
        // The serializer writes serializedOptions through the out parameter. The second out value
        // is discarded.
        ProtoBufModelsSerializer.DeSerializationStatus error = ProtoBufModelsSerializer.Deserialize(new DataProfileSerializer(), data, out serializedOptions, out _);

        // Any status other than Success replaces whatever the out parameter left behind with a
        // default object, so later property reads still have an object to use.
        if (error != ProtoBufModelsSerializer.DeSerializationStatus.Success)
        {
            Debug.LogError($"[OptionsProfile] Error deserializing SerializedOptions! (Creating default)\n{error}");
            serializedOptions = new SerializedOptions();
        }
    }

    public override byte[] Serialize()
    {
        // On a non-Success status the error is logged, but data is still returned as the
        // serializer left it in the out parameter.
        ProtoBufModelsSerializer.DeSerializationStatus error = ProtoBufModelsSerializer.Serialize(new DataProfileSerializer(), serializedOptions, null, false, out byte[] data);

        if (error != ProtoBufModelsSerializer.DeSerializationStatus.Success)
        {
            Debug.LogError($"[OptionsProfile] Error serializing SerializedOptions!\n{error}");
        }

        return data;
    }

    #region properties

    [CheatGuiDisplayable(false)]
    public float EffectVolume
    {
        get { return serializedOptions.effectVolume; }
        set
        {
            // This is an exact float comparison. A value that differs only by rounding counts as a
            // change and triggers SetChanged.
            if (serializedOptions.effectVolume == value)
                return;
            serializedOptions.effectVolume = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayable(false)]
    public float MusicVolume
    {
        get { return serializedOptions.musicVolume; }
        set
        {
            if (serializedOptions.musicVolume == value)
                return;
            serializedOptions.musicVolume = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayable(false)]
    public float VoiceVolume
    {
        get { return serializedOptions.voiceVolume; }
        set
        {
            if (serializedOptions.voiceVolume == value)
                return;
            serializedOptions.voiceVolume = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayable]
    public float DigitalCursorSensitivity
    {
        get { return serializedOptions.digitalCursorSensitivity; }
        set
        {
            if (serializedOptions.digitalCursorSensitivity == value)
                return;
            serializedOptions.digitalCursorSensitivity = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayable]
    public float DigitalPanSensitivity
    {
        get { return serializedOptions.digitalPanSensitivity; }
        set
        {
            if (serializedOptions.digitalPanSensitivity == value)
                return;
            serializedOptions.digitalPanSensitivity = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayable]
    public float DigitalZoomSensitivity
    {
        get { return serializedOptions.digitalZoomSensitivity; }
        set
        {
            if (serializedOptions.digitalZoomSensitivity == value)
                return;
            serializedOptions.digitalZoomSensitivity = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayable(false)]
    public bool ShowNotifications
    {
        get { return serializedOptions.showNotifications; }
        set
        {
            if (serializedOptions.showNotifications == value)
                return;
            serializedOptions.showNotifications = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayable(false)]
    public bool TutorialsEnabled
    {
        get { return serializedOptions.tutorialsEnabled; }
        set
        {
            if (serializedOptions.tutorialsEnabled == value)
                return;

            serializedOptions.tutorialsEnabled = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayable(false)]
    public string PostFxPreset
    {
        get { return serializedOptions.postFXPreset; }
        set
        {
            // String == compares text, not references. Equal text in a different instance is
            // treated as unchanged, and null compared with null also returns early.
            if (serializedOptions.postFXPreset == value)
                return;

            serializedOptions.postFXPreset = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayable]
    public string AAPreset
    {
        get { return serializedOptions.aASetting; }
        set
        {
            if (serializedOptions.aASetting == value)
                return;

            serializedOptions.aASetting = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayable(false)]
    public string ShadowPreset
    {
        get { return serializedOptions.shadowPreset; }
        set
        {
            if (serializedOptions.shadowPreset == value)
                return;

            serializedOptions.shadowPreset = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayable(false)]
    public string FpsPreset
    {
        get { return serializedOptions.fpsPreset; }
        set
        {
            if (serializedOptions.fpsPreset == value)
                return;

            serializedOptions.fpsPreset = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayable(false)]
    public int VSyncDebug
    {
        // This property is read-only and comes straight from Unity's QualitySettings. It is not
        // kept in serializedOptions, so it is never serialized.
        get { return QualitySettings.vSyncCount; }
    }

    #endregion
}
