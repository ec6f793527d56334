/*
 * Hand-written protobuf-net serializers for the header shared by models and for its metadata
 * pairs. One Services class implements ISerializer for both ProtoBufHeader and
 * KeyValuePair<string, string>. The header's Read and Write pass that same instance (this) to
 * ReadMessage and WriteMessage, so each metadata pair is handled as a nested message by the pair
 * methods below.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using ProtoBuf.Serializers;

namespace ZALVETIA.GameSDK.Profiles
{
    /// <summary>
    /// Precompiled protobuf model of the types shared by all models: the ProtoBufHeader
    /// (1 version, 2 metaData, 3 compressedDataByteCount, 4 compressedDataChecksum), each metadata
    /// pair a nested message (1 key, 2 value).
    /// </summary>
    public class ProtoBufSharedSerializer : TypeModel
    {
        /// <summary>
        /// SerializerCache hands back the Services instance as the serializer for the requested
        /// type.
        /// </summary>
        protected override ISerializer<T> GetSerializer<T>() => SerializerCache.Get<Services, T>();

        private sealed class Services : ISerializer<ProtoBufHeader>, ISerializer<KeyValuePair<string, string>>
        {
            /// <summary>
            /// Both types count as messages written length-delimited, which is what lets a pair sit
            /// nested inside the header.
            /// </summary>
            public SerializerFeatures Features => SerializerFeatures.CategoryMessage | SerializerFeatures.WireTypeString;

            public ProtoBufHeader Read(ref ProtoReader.State state, ProtoBufHeader value)
            {
                // With no header passed in, one is made without an attribute, so version stays
                // null unless field 1 is on the wire.
                value ??= new ProtoBufHeader(null);
                int field;
                // ReadFieldHeader gives 0 at the end of the message, which ends the loop.
                while ((field = state.ReadFieldHeader()) > 0)
                {
                    switch (field)
                    {
                        case 1: value.version = state.ReadString(); break;
                        // Each field-2 entry appends one pair, and the list is created only on the
                        // first entry, so a header without metadata reads back with metaData null.
                        // The default pair passed in leaves a key or value missing on the wire as
                        // null.
                        case 2: (value.metaData ??= new List<KeyValuePair<string, string>>()).Add(state.ReadMessage(default, default(KeyValuePair<string, string>), this)); break;
                        case 3: value.compressedDataByteCount = state.ReadInt32(); break;
                        case 4: value.compressedDataChecksum = state.ReadInt32(); break;
                        // Unknown field numbers are skipped, so a header carrying extra fields
                        // still reads.
                        default: state.SkipField(); break;
                    }
                }
                return value;
            }

            public void Write(ref ProtoWriter.State state, ProtoBufHeader value)
            {
                // Version and metadata are written only when present, while fields 3 and 4 are
                // always written. With no version and no metadata, the output holds just those two
                // fields.
                if (value.version != null) state.WriteString(1, value.version);
                if (value.metaData != null)
                    foreach (var pair in value.metaData) state.WriteMessage(2, default, pair, this);
                // The field numbers must match the cases in Read. A negative checksum takes ten
                // bytes as a varint.
                state.WriteFieldHeader(3, WireType.Varint);
                state.WriteInt32(value.compressedDataByteCount);
                state.WriteFieldHeader(4, WireType.Varint);
                state.WriteInt32(value.compressedDataChecksum);
            }

            public KeyValuePair<string, string> Read(ref ProtoReader.State state, KeyValuePair<string, string> value)
            {
                // Starting from the incoming pair keeps its key or value when that field is
                // absent. KeyValuePair cannot be changed in place, so a new pair is built at the
                // end.
                string key = value.Key, text = value.Value;
                int field;
                while ((field = state.ReadFieldHeader()) > 0)
                {
                    if (field == 1) key = state.ReadString();
                    else if (field == 2) text = state.ReadString();
                    else state.SkipField();
                }
                return new KeyValuePair<string, string>(key, text);
            }

            public void Write(ref ProtoWriter.State state, KeyValuePair<string, string> value)
            {
                // A null key or value is left out and reads back as null through the default pair
                // the header reader passes in.
                if (value.Key != null) state.WriteString(1, value.Key);
                if (value.Value != null) state.WriteString(2, value.Value);
            }
        }
    }
}
