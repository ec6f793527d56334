/*
 * Hand-written protobuf-net serializers for the saved scene tree. SceneData holds prefabs, each
 * prefab holds component entries and further prefabs, each component holds field entries, and the
 * Vector3 transform values are nested messages. One Services instance implements Read and Write
 * for every type and passes itself to ReadMessage and WriteMessage, so nested prefabs recurse
 * through the same methods. Reads create the object when none is passed, skip unknown fields, and
 * append repeated entries to the lists the model classes create up front.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using ProtoBuf.Serializers;
using UnityEngine;

namespace ZALVETIA.Serializer {
    /// <summary>
    /// Precompiled protobuf model of the scene data. SceneData: 1 sceneDataPrefabs.
    /// SceneDataPrefab: 1 prefabName, 2 displayName, 3 position, 4 rotation, 5 scale,
    /// 6 prefabComponentsWithSerializedFields, 7 sceneDataPrefabs (nested prefabs).
    /// SceneDataPrefabComponent: 1 internalComponentPath, 2 serializedComponentFields.
    /// SceneDataPrefabComponentField: 1 internalFieldID, 2 fieldData. Vector3: a nested message
    /// of 1 x, 2 y, 3 z.
    /// </summary>
    public class CSSerializerSerializer : TypeModel {
        /// <summary>
        /// SerializerCache hands back the Services instance as the serializer for whichever of the
        /// five types is requested.
        /// </summary>
        protected override ISerializer<T> GetSerializer<T>() => SerializerCache.Get<Services, T>();

        private sealed class Services : ISerializer<SceneData>, ISerializer<SceneDataPrefab>, ISerializer<SceneDataPrefabComponent>,
            ISerializer<SceneDataPrefabComponentField>, ISerializer<Vector3> {
            public SerializerFeatures Features => SerializerFeatures.CategoryMessage | SerializerFeatures.WireTypeString;

            public SceneData Read(ref ProtoReader.State state, SceneData value) {
                value ??= new SceneData();
                int field;
                while ((field = state.ReadFieldHeader()) > 0) {
                    // Field 1 repeats: each occurrence adds one top-level prefab. Passing null
                    // makes ReadMessage build a fresh SceneDataPrefab through the prefab Read
                    // below.
                    if (field == 1) value.sceneDataPrefabs.Add(state.ReadMessage(default, (SceneDataPrefab)null, this));
                    else state.SkipField();
                }
                return value;
            }

            public void Write(ref ProtoWriter.State state, SceneData value) {
                // Each prefab is written as its own field-1 message, in list order. An empty list
                // writes nothing and reads back as an empty scene.
                foreach (var prefab in value.sceneDataPrefabs) state.WriteMessage(1, default, prefab, this);
            }

            public SceneDataPrefab Read(ref ProtoReader.State state, SceneDataPrefab value) {
                // A fresh prefab starts with zero vectors for position, rotation and scale, so a
                // vector missing on the wire stays zero.
                value ??= new SceneDataPrefab();
                int field;
                while ((field = state.ReadFieldHeader()) > 0) {
                    switch (field) {
                        case 1: value.prefabName = state.ReadString(); break;
                        case 2: value.displayName = state.ReadString(); break;
                        // The current vector is passed in so the Vector3 reader overwrites only
                        // the axes present. Because Vector3 is a value type, the result must be
                        // assigned back.
                        case 3: value.position = state.ReadMessage(default, value.position, this); break;
                        case 4: value.rotation = state.ReadMessage(default, value.rotation, this); break;
                        case 5: value.scale = state.ReadMessage(default, value.scale, this); break;
                        case 6: value.prefabComponentsWithSerializedFields.Add(state.ReadMessage(default, (SceneDataPrefabComponent)null, this)); break;
                        // Field 7 recurses into this same method for each nested prefab.
                        case 7: value.sceneDataPrefabs.Add(state.ReadMessage(default, (SceneDataPrefab)null, this)); break;
                        default: state.SkipField(); break;
                    }
                }
                return value;
            }

            public void Write(ref ProtoWriter.State state, SceneDataPrefab value) {
                // Strings are written only when set. The three vectors are always written, even at
                // zero, since a struct is never null.
                if (value.prefabName != null) state.WriteString(1, value.prefabName);
                if (value.displayName != null) state.WriteString(2, value.displayName);
                state.WriteMessage(3, default, value.position, this);
                state.WriteMessage(4, default, value.rotation, this);
                state.WriteMessage(5, default, value.scale, this);
                // Components are written before nested prefabs. Read accepts the fields in any
                // order, so this order affects only the bytes produced.
                foreach (var component in value.prefabComponentsWithSerializedFields) state.WriteMessage(6, default, component, this);
                foreach (var prefab in value.sceneDataPrefabs) state.WriteMessage(7, default, prefab, this);
            }

            public SceneDataPrefabComponent Read(ref ProtoReader.State state, SceneDataPrefabComponent value) {
                value ??= new SceneDataPrefabComponent();
                int field;
                while ((field = state.ReadFieldHeader()) > 0) {
                    // internalComponentPath stays null if field 1 is absent, and every field-2
                    // entry appends one SceneDataPrefabComponentField.
                    if (field == 1) value.internalComponentPath = state.ReadString();
                    else if (field == 2) value.serializedComponentFields.Add(state.ReadMessage(default, (SceneDataPrefabComponentField)null, this));
                    else state.SkipField();
                }
                return value;
            }

            public void Write(ref ProtoWriter.State state, SceneDataPrefabComponent value) {
                if (value.internalComponentPath != null) state.WriteString(1, value.internalComponentPath);
                foreach (var entry in value.serializedComponentFields) state.WriteMessage(2, default, entry, this);
            }

            public SceneDataPrefabComponentField Read(ref ProtoReader.State state, SceneDataPrefabComponentField value) {
                value ??= new SceneDataPrefabComponentField();
                int field;
                while ((field = state.ReadFieldHeader()) > 0) {
                    // Passing null makes AppendBytes return just this field's bytes. If field 2
                    // occurs twice, the later one therefore replaces the earlier rather than being
                    // joined to it.
                    if (field == 1) value.internalFieldID = state.ReadInt32();
                    else if (field == 2) value.fieldData = state.AppendBytes(null);
                    else state.SkipField();
                }
                return value;
            }

            public void Write(ref ProtoWriter.State state, SceneDataPrefabComponentField value) {
                // The field ID is always written, even when it is 0. A negative ID takes ten bytes
                // as a varint.
                state.WriteFieldHeader(1, WireType.Varint);
                state.WriteInt32(value.internalFieldID);
                // A null fieldData writes no field 2 and so reads back as null.
                if (value.fieldData == null) return;
                state.WriteFieldHeader(2, WireType.String);
                state.WriteBytes(value.fieldData);
            }

            /// <summary>
            /// Vector3 is a struct, so the changes are made on this copy and returned for the
            /// caller to assign.
            /// </summary>
            public Vector3 Read(ref ProtoReader.State state, Vector3 value) {
                int field;
                while ((field = state.ReadFieldHeader()) > 0) {
                    switch (field) {
                        case 1: value.x = state.ReadSingle(); break;
                        case 2: value.y = state.ReadSingle(); break;
                        case 3: value.z = state.ReadSingle(); break;
                        default: state.SkipField(); break;
                    }
                }
                return value;
            }

            public void Write(ref ProtoWriter.State state, Vector3 value) {
                // Each axis is a 4-byte float under a Fixed32 header, matching ReadSingle in Read.
                // A full vector therefore takes 15 bytes: three 1-byte tags plus 4 bytes for each
                // axis.
                state.WriteFieldHeader(1, WireType.Fixed32);
                state.WriteSingle(value.x);
                state.WriteFieldHeader(2, WireType.Fixed32);
                state.WriteSingle(value.y);
                state.WriteFieldHeader(3, WireType.Fixed32);
                state.WriteSingle(value.z);
            }
        }
    }
}
