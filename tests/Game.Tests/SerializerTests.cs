/*
 * Round-trips data through UnitySerializer and ProtoBufModelsSerializer. The UnitySerializer tests
 * write a series of values to one stream and read them back in the same order, naming each type,
 * and cover primitives, strings, enums, collections, custom objects and engine value types such as
 * curves and meshes. Other tests check that a length prefix larger than the remaining data throws,
 * and that the model serializer reports success, a checksum mismatch or a corrupt file, with
 * metadata readable from the header alone. The last test nests a section stream inside a
 * compressed profile model, following the layout described in that test's own comment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ZALVETIA.GameSDK.DataProfile;
using ZALVETIA.GameSDK.Profiles;
using Status = ZALVETIA.GameSDK.Profiles.ProtoBufModelsSerializer.DeSerializationStatus;

namespace Game.Tests
{
    public class SerializerTests
    {
        // A custom type carrying a dictionary, written the way the serializer allows it: keys, then values.
        private class Scores : ICustomUnitySerialization
        {
            public Dictionary<string, int> byName = new Dictionary<string, int>();

            /// <summary>
            /// Writes the keys first and then the values, as two lists; a Dictionary enumerates
            /// Keys and Values in matching order, so position i in each list is one entry.
            /// </summary>
            public void Serialize(UnitySerializer serializer)
            {
                UnitySerializer.Serialize(serializer, byName.Keys.ToList());
                UnitySerializer.Serialize(serializer, byName.Values.ToList());
            }

            public void Deserialize(UnitySerializer serializer)
            {
                var keys = (List<string>)UnitySerializer.Deserialize(serializer, typeof(List<string>));
                var values = (List<int>)UnitySerializer.Deserialize(serializer, typeof(List<int>));
                // Zip pairs the lists by position. The keys came from a dictionary and so are
                // unique, which lets ToDictionary rebuild the entries.
                byName = keys.Zip(values).ToDictionary(p => p.First, p => p.Second);
            }
        }

        /// <summary>
        /// A shorthand for reading the next value as the given type.
        /// </summary>
        private static object Read(UnitySerializer s, Type t) => UnitySerializer.Deserialize(s, t);

        [Fact]
        public void UnitySerializerReadsBackValuesListsDictionariesAndCustomObjects()
        {
            var s = new UnitySerializer();
            var scores = new Scores { byName = { ["ann"] = 3, ["bob"] = -7 } };
            foreach (var value in new object[] { 42, 1.5f, 2.25, "save", "Zoë Ωmega 存档", typeof(UnitySerializer), true, (byte)9, 7u, new byte[] { 1, 2 }, new Vector3(1, 2, 3),
                                                 new Quaternion(0, 0, 0, 1), new Color(.1f, .2f, .3f, .4f), LogType.Warning,
                                                 new List<float> { 1, 2 }, new[] { "a", "b" }, new List<Scores> { scores } })
                UnitySerializer.Serialize(s, value);
            UnitySerializer.Serialize(s, (byte[])null);

            // A new serializer over the written bytes reads from the start, so every read below
            // must follow the write order above.
            var read = new UnitySerializer(s.ByteArray);
            Assert.Equal(42, UnitySerializer.Deserialize(read, typeof(int), null, true));
            Assert.Equal(1.5f, Read(read, typeof(float)));
            Assert.Equal(2.25, Read(read, typeof(double)));
            Assert.Equal("save", Read(read, typeof(string)));
            Assert.Equal("Zoë Ωmega 存档", Read(read, typeof(string)));
            Assert.Equal(typeof(UnitySerializer), Read(read, typeof(Type)));
            Assert.Equal(true, Read(read, typeof(bool)));
            Assert.Equal((byte)9, Read(read, typeof(byte)));
            Assert.Equal(7u, Read(read, typeof(uint)));
            Assert.Equal(new byte[] { 1, 2 }, Read(read, typeof(byte[])));
            Assert.Equal(new Vector3(1, 2, 3), Read(read, typeof(Vector3)));
            Assert.Equal(1f, ((Quaternion)Read(read, typeof(Quaternion))).w);
            Assert.Equal(.3f, ((Color)Read(read, typeof(Color))).b);
            Assert.Equal((int)LogType.Warning, Read(read, typeof(LogType)));   // enums come back as boxed ints
            Assert.Equal(new List<float> { 1, 2 }, Read(read, typeof(List<float>)));
            Assert.Equal(new[] { "a", "b" }, Read(read, typeof(string[])));
            var readScores = (List<Scores>)Read(read, typeof(List<Scores>));
            Assert.Equal(scores.byName, readScores.Single().byName);
            Assert.Null(UnitySerializer.DeserializeByteArray(read));   // -1 marks null
            // After all the reads, the reading stream's buffer is still the same length as the
            // written one.
            Assert.Equal(s.ByteArray.Length, read.ByteArray.Length);
            // Characters up to 255 keep their one byte each, as stored before.
            var latin = new UnitySerializer();
            UnitySerializer.Serialize(latin, "Zoë");
            // The 4-byte little-endian prefix holds 3, and 'ë' is stored as the single byte 0xEB.
            Assert.Equal(new byte[] { 3, 0, 0, 0, (byte)'Z', (byte)'o', 0xEB }, latin.ByteArray);
        }

        [Fact]
        public void UnitySerializerRoundTripsTheEngineValueTypes()
        {
            var curve = new AnimationCurve();
            // The key at time 1 is added before the one at time 0; they come back ordered by time,
            // so keys[1] is this key.
            curve.AddKey(new Keyframe(1, 5, .5f, -.5f) { tangentMode = 2 });
            curve.AddKey(new Keyframe(0, 1, 0, 0));
            var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.one, new Vector3(1, 0, 0) }, uv = new[] { Vector2.zero, new Vector2(1, 1), Vector2.zero } };
            mesh.subMeshCount = 2;
            mesh.SetIndices(new[] { 0, 1, 2 }, MeshTopology.Triangles, 1);
            // 70000 vertices is more than 16-bit indices can address, so this mesh is expected
            // back with UInt32 indices, while the three-vertex mesh stays UInt16.
            var big = new Mesh { vertices = new Vector3[70000] };
            var s = new UnitySerializer();
            // One MinMaxCurve uses a multiplier of 3 with a curve, and the other is the constant 7
            // with no curve, so its curveMax reads back as null.
            foreach (var value in new object[] { curve, new ParticleSystem.MinMaxCurve(3, curve), new ParticleSystem.MinMaxCurve(7), big, new Rect(1, 2, 3, 4), new LayerMask { value = 5 }, mesh,
                                                 new JointTranslationLimits2D { min = -1, max = 1 }, new JointAngleLimits2D { min = -30, max = 45 },
                                                 new JointMotor2D { motorSpeed = 10, maxMotorTorque = 20 } })
                UnitySerializer.Serialize(s, value);
            // Three bits are written, padded out to one byte.
            UnitySerializer.Serialize(s, new BitArray(new[] { true, false, true }));

            var keys = ((AnimationCurve)Read(s, typeof(AnimationCurve))).keys;
            Assert.Equal(new[] { 0f, 1f }, keys.Select(k => k.time));
            Assert.Equal((5f, .5f, -.5f, 2), (keys[1].value, keys[1].inTangent, keys[1].outTangent, keys[1].tangentMode));
            var minMax = (ParticleSystem.MinMaxCurve)Read(s, typeof(ParticleSystem.MinMaxCurve));
            Assert.Equal((3f, 2), (minMax.curveMultiplier, minMax.curveMax.keys.Length));
            var constant = (ParticleSystem.MinMaxCurve)Read(s, typeof(ParticleSystem.MinMaxCurve));
            Assert.Equal((7f, null), (constant.constant, constant.curveMax));
            var readBig = (Mesh)Read(s, typeof(Mesh));
            Assert.Equal((70000, UnityEngine.Rendering.IndexFormat.UInt32), (readBig.vertexCount, readBig.indexFormat));
            Assert.Equal(4f, ((Rect)Read(s, typeof(Rect))).height);
            Assert.Equal(5, ((LayerMask)Read(s, typeof(LayerMask))).value);
            var readMesh = (Mesh)Read(s, typeof(Mesh));
            Assert.Equal(mesh.vertices, readMesh.vertices);
            Assert.Equal(mesh.uv, readMesh.uv);
            Assert.Equal((2, UnityEngine.Rendering.IndexFormat.UInt16), (readMesh.subMeshCount, readMesh.indexFormat));
            Assert.Equal(new[] { 0, 1, 2 }, readMesh.GetIndices(1));
            Assert.Equal(1f, ((JointTranslationLimits2D)Read(s, typeof(JointTranslationLimits2D))).max);
            Assert.Equal(45f, ((JointAngleLimits2D)Read(s, typeof(JointAngleLimits2D))).max);
            Assert.Equal(20f, ((JointMotor2D)Read(s, typeof(JointMotor2D))).maxMotorTorque);
            var bits = UnitySerializer.DeserializeBitArray(s);
            Assert.Equal((8, true, false, true), (bits.Length, bits[0], bits[1], bits[2]));   // whole bytes come back
        }

        [Fact]
        public void UnitySerializerRejectsALengthPrefixBeyondTheData()
        {
            var s = new UnitySerializer();
            // The list is written as a 4-byte little-endian count of 3 followed by 12 bytes of
            // ints; setting the second byte to 1 adds 256 to the count.
            UnitySerializer.Serialize(s, new List<int> { 1, 2, 3 });
            var bytes = s.ByteArray;
            bytes[1] = 1;   // count 259 with 12 bytes left
            // The reader is expected to fail with IndexOutOfRangeException once it runs past the
            // 12 bytes that are actually there.
            Assert.Throws<IndexOutOfRangeException>(() => UnitySerializer.Deserialize(new UnitySerializer(bytes), typeof(List<int>)));
        }

        /// <summary>
        /// tutorialsEnabled and shadowPreset are left unset; the round-trip test expects them back
        /// as true and null.
        /// </summary>
        private static SerializedOptions Options() => new SerializedOptions
        {
            musicVolume = .25f, digitalPanSensitivity = 2f, showNotifications = false, aASetting = "4xMSAA", fpsPreset = "60FPS"
        };

        [Fact]
        public void ProtoBufModelsSerializerRoundTripsAModelWithAndWithoutCompression()
        {
            var meta = new List<KeyValuePair<string, string>> { new("name", "Slot 1"), new("date", "today") };
            foreach (bool compress in new[] { false, true })
            {
                // Each pass writes the model with the metadata pairs in its header, once plain and
                // once compressed.
                Assert.Equal(Status.Success, ProtoBufModelsSerializer.Serialize(new DataProfileSerializer(), Options(), meta, compress, out byte[] bytes));
                Assert.Equal(Status.Success, ProtoBufModelsSerializer.Deserialize(new DataProfileSerializer(), bytes, out SerializedOptions read, out var readMeta));
                Assert.Equal((.25f, 2f, false, true, "4xMSAA", "60FPS", null), (read.musicVolume, read.digitalPanSensitivity, read.showNotifications,
                             read.tutorialsEnabled, read.aASetting, read.fpsPreset, read.shadowPreset));
                Assert.Equal(meta, readMeta);
                // Reads only the header pairs, without naming a model type.
                Assert.Equal(Status.Success, ProtoBufModelsSerializer.DeserializeMetaData(bytes, out var headerMeta));
                Assert.Equal(meta, headerMeta);
            }
        }

        [Fact]
        public void ProtoBufModelsSerializerReportsAChangedOrMissingCompressedBlock()
        {
            ProtoBufModelsSerializer.Serialize(new DataProfileSerializer(), Options(), null, true, out byte[] bytes);
            var changed = (byte[])bytes.Clone();
            // Flipping one bit in the last byte of the compressed file gives ChecksumMismatch,
            // while cutting off the last byte gives FileCorrupt.
            changed[^1] ^= 0x40;
            Assert.Equal(Status.ChecksumMismatch, ProtoBufModelsSerializer.Deserialize(new DataProfileSerializer(), changed, out SerializedOptions _, out _));
            Assert.Equal(Status.FileCorrupt, ProtoBufModelsSerializer.Deserialize(new DataProfileSerializer(), bytes[..^1], out SerializedOptions _, out _));
        }

        [Fact]
        public void SaveFileLayoutRoundTripsSectionsThroughTheProfileModel()
        {
            // As ProfilesHandler saves: each section's blob in a UnitySerializer stream, wrapped in
            // SerializedProfile, compressed and checksummed.
            ProtoBufModelsSerializer.Serialize(new DataProfileSerializer(), Options(), null, false, out byte[] optionsBlob);
            var sections = new UnitySerializer();
            // Each section is stored as its name followed by its blob as a byte array.
            UnitySerializer.Serialize(sections, "GameOptions");
            UnitySerializer.Serialize(sections, optionsBlob);
            ProtoBufModelsSerializer.Serialize(new DataProfileSerializer(), new SerializedProfile { profileData = sections.ByteArray }, null, true, out byte[] file);

            Assert.Equal(Status.Success, ProtoBufModelsSerializer.Deserialize(new DataProfileSerializer(), file, out SerializedProfile profile, out _));
            var read = new UnitySerializer(profile.profileData);
            Assert.Equal("GameOptions", UnitySerializer.DeserializeString(read));
            // The section blob is itself a full model file, so it is deserialized again as
            // SerializedOptions.
            ProtoBufModelsSerializer.Deserialize(new DataProfileSerializer(), UnitySerializer.DeserializeByteArray(read), out SerializedOptions options, out _);
            Assert.Equal((.25f, "4xMSAA"), (options.musicVolume, options.aASetting));
        }
    }
}
