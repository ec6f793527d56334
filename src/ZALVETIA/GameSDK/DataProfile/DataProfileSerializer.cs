/*
 * Hand-written protobuf serializers for the two profile types, served through a TypeModel.
 * GetSerializer hands out the nested Services class, which implements both the reader and the
 * writer for each type. Each reader loops over field headers until none is left and fills the
 * given object, or a new one. Field numbers it does not know are skipped, so they are ignored
 * rather than failing the read.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using ProtoBuf.Serializers;

namespace ZALVETIA.GameSDK.DataProfile
{
    /// <summary>
    /// Precompiled protobuf model of the profile types. SerializedProfile: 1 profileData.
    /// SerializedOptions: 1-3 effect/music/voice volume, 4-6 cursor/pan/zoom sensitivity,
    /// 7 showNotifications, 8 tutorialsEnabled, 9-12 postFX/AA/shadow/FPS preset. Fields missing
    /// from the data keep the model's defaults.
    /// </summary>
    public class DataProfileSerializer : TypeModel
    {
        /// <summary>
        /// Only SerializedProfile and SerializedOptions, the types Services implements, get a
        /// serializer from here.
        /// </summary>
        protected override ISerializer<T> GetSerializer<T>() => SerializerCache.Get<Services, T>();

        private sealed class Services : ISerializer<SerializedProfile>, ISerializer<SerializedOptions>
        {
            /// <summary>
            /// Both types are handled as length-prefixed messages (protobuf wire type 2).
            /// </summary>
            public SerializerFeatures Features => SerializerFeatures.CategoryMessage | SerializerFeatures.WireTypeString;

            public SerializedProfile Read(ref ProtoReader.State state, SerializedProfile value)
            {
                value ??= new SerializedProfile();
                int field;
                while ((field = state.ReadFieldHeader()) > 0)
                {
                    // AppendBytes(null) reads the field into a fresh array, so if field 1 appears
                    // twice the later copy replaces the earlier one.
                    if (field == 1) value.profileData = state.AppendBytes(null);
                    else state.SkipField();
                }
                return value;
            }

            public void Write(ref ProtoWriter.State state, SerializedProfile value)
            {
                // A null profileData writes an empty message, which reads back with profileData
                // still null.
                if (value.profileData == null) return;
                state.WriteFieldHeader(1, WireType.String);
                state.WriteBytes(value.profileData);
            }

            public SerializedOptions Read(ref ProtoReader.State state, SerializedOptions value)
            {
                // When an existing object is passed in, fields absent from the data keep that
                // object's current values; a new object keeps its field initialisers.
                value ??= new SerializedOptions();
                int field;
                while ((field = state.ReadFieldHeader()) > 0)
                {
                    switch (field)
                    {
                        case 1: value.effectVolume = state.ReadSingle(); break;
                        case 2: value.musicVolume = state.ReadSingle(); break;
                        case 3: value.voiceVolume = state.ReadSingle(); break;
                        case 4: value.digitalCursorSensitivity = state.ReadSingle(); break;
                        case 5: value.digitalPanSensitivity = state.ReadSingle(); break;
                        case 6: value.digitalZoomSensitivity = state.ReadSingle(); break;
                        case 7: value.showNotifications = state.ReadBoolean(); break;
                        case 8: value.tutorialsEnabled = state.ReadBoolean(); break;
                        case 9: value.postFXPreset = state.ReadString(); break;
                        case 10: value.aASetting = state.ReadString(); break;
                        case 11: value.shadowPreset = state.ReadString(); break;
                        case 12: value.fpsPreset = state.ReadString(); break;
                        default: state.SkipField(); break;
                    }
                }
                return value;
            }

            public void Write(ref ProtoWriter.State state, SerializedOptions value)
            {
                // The six floats and the two bools are always written, even at their defaults.
                // Each float header fits in one byte for fields 1 to 6, giving 6 × (1 + 4) = 30
                // bytes, and the bools add 2 × 2 = 4 bytes. The smallest message is therefore 34
                // bytes. Null preset strings are left out and read back as null.
                WriteSingle(ref state, 1, value.effectVolume);
                WriteSingle(ref state, 2, value.musicVolume);
                WriteSingle(ref state, 3, value.voiceVolume);
                WriteSingle(ref state, 4, value.digitalCursorSensitivity);
                WriteSingle(ref state, 5, value.digitalPanSensitivity);
                WriteSingle(ref state, 6, value.digitalZoomSensitivity);
                state.WriteFieldHeader(7, WireType.Varint);
                state.WriteBoolean(value.showNotifications);
                state.WriteFieldHeader(8, WireType.Varint);
                state.WriteBoolean(value.tutorialsEnabled);
                if (value.postFXPreset != null) state.WriteString(9, value.postFXPreset);
                if (value.aASetting != null) state.WriteString(10, value.aASetting);
                if (value.shadowPreset != null) state.WriteString(11, value.shadowPreset);
                if (value.fpsPreset != null) state.WriteString(12, value.fpsPreset);
            }

            /// <summary>
            /// Fixed32 carries the 4-byte float that ReadSingle expects on the reading side.
            /// </summary>
            private static void WriteSingle(ref ProtoWriter.State state, int field, float value)
            {
                state.WriteFieldHeader(field, WireType.Fixed32);
                state.WriteSingle(value);
            }
        }
    }
}
