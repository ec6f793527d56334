/*
 * Builds small levels in memory and checks how they load. Prefabs are registered in the prefab
 * bundle, and scene data is serialized with the real model and stored in Resources, the scene data
 * bundle and a streaming assets file, so each data provider can read the same level. The tests
 * cover rebuilding objects with saved field values, references and listener calls; error callbacks
 * for a missing file or prefab; the metadata cache; screenshot sizing; and reuse of the
 * prefab-instance marker. TestLevel.Prefab, Place and Value describe a level, Save writes it, and
 * Loader builds a CSSceneLoader whose data and prefab providers are set through its fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using ZALVETIA.Essentials.CheatGui;
using ZALVETIA.FileSystem;
using ZALVETIA.GameSDK.Profiles;
using ZALVETIA.Serializer;

namespace Game.Tests
{
    /// <summary>
    /// Holds a private saved field under id 4, so the test can check that a base-class field is
    /// restored too.
    /// </summary>
    public class CrateBase : MonoBehaviour
    {
        [SerializeDataWithScene(4)] private string label = "prefab";
        public string Label => label;
    }

    /// <summary>A level object: saved values, a private base-class value, a reference and the listener calls.</summary>
    [SerializeWithScene]
    public class Crate : CrateBase, ISerializableReference, ICSSceneDeserializationListener
    {
        /// <summary>
        /// Field ids 1 to 4 here and in the base class match the ids passed to TestLevel.Value.
        /// </summary>
        [SerializeDataWithScene(1), CheatGuiDisplayable(true, true)] public float weight = 1f;
        /// <summary>
        /// The saved value is another crate's RefID: CrateA stores 11, which is CrateB's RefID, so
        /// CrateA.other must resolve to CrateB.
        /// </summary>
        [SerializeReferenceWithScene(3)] public Crate other;
        [SerializeDataWithScene(2)] public int RefID { get; set; }
        public float weightAtAwake;
        public int objectCalls, sceneCalls;

        /// <summary>
        /// Records weight as it stood when Awake ran, so the test can see that saved values were
        /// applied before Awake (5, not the default 1).
        /// </summary>
        private void Awake() => weightAtAwake = weight;
        /// <summary>
        /// Counts each listener call; the test expects exactly one call of each per crate.
        /// </summary>
        public void OnObjectDeserialized(bool playing) => objectCalls++;
        public void OnSceneDeserialized(bool playing) => sceneCalls++;
    }

    /// <summary>A small level made as the engine's assets would hold it: prefabs in the prefab bundle, the data file written with the real model.</summary>
    internal static class TestLevel
    {
        /// <summary>
        /// Registers an inactive prefab under "&lt;name&gt;.prefab" in the serializableScenePrefabs
        /// bundle in streaming assets.
        /// </summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            var prefab = new GameObject(name);
            prefab.SetActive(false);
            foreach (var type in components)
                prefab.AddComponent(type);
            AssetBundle.Add(Path.Combine(Application.streamingAssetsPath, "serializableScenePrefabs"), name + ".prefab", prefab);
            return prefab;
        }

        public static SceneDataPrefab Place(string prefabName, string displayName, Vector3 position, params SceneDataPrefabComponentField[] crateValues)
        {
            // Every placed instance gets a z rotation of 90 and a scale of 2, which the load test
            // reads back.
            var placed = new SceneDataPrefab { prefabName = prefabName, displayName = displayName, position = position, rotation = new Vector3(0, 0, 90), scale = Vector3.one * 2 };
            // The component path is "/" followed by Crate's full type name, "Game.Tests.Crate",
            // and all saved values go to that one component.
            placed.prefabComponentsWithSerializedFields.Add(new SceneDataPrefabComponent { internalComponentPath = "/" + typeof(Crate), serializedComponentFields = crateValues.ToList() });
            return placed;
        }

        /// <summary>
        /// Serializes a single value with UnitySerializer and pairs its bytes with the field id it
        /// belongs to.
        /// </summary>
        public static SceneDataPrefabComponentField Value(int id, object value)
        {
            var s = new UnitySerializer();
            UnitySerializer.Serialize(s, value);
            return new SceneDataPrefabComponentField { internalFieldID = id, fieldData = s.ByteArray };
        }

        /// <summary>Writes the level into Resources (by its path), the scene data bundle (by its last name) and a streaming assets file.</summary>
        public static void Save(string name, SceneData data, params KeyValuePair<string, string>[] meta)
        {
            // Serializes with compression and the given metadata pairs in the header; the assert
            // stops the test if the model cannot be written.
            Assert.Equal(ProtoBufModelsSerializer.DeSerializationStatus.Success, ProtoBufModelsSerializer.Serialize(new CSSerializerSerializer(), data, meta.ToList(), true, out var bytes));
            Resources.Add("Project/SerializedScenes/" + name, new TextAsset(bytes));
            // Resources uses the whole name, but the bundle entry uses only the last part:
            // "Levels/level1" is stored as "level1".
            AssetBundle.Add(Path.Combine(Application.streamingAssetsPath, "serializedscenesdata"), name.Split('/').Last(), new TextAsset(bytes));
            var file = Path.Combine(Application.streamingAssetsPath, "Project", "SerializedScenes", name + ".bytes");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, bytes);
        }

        /// <summary>
        /// true selects the asset bundle provider and false selects the Resources provider.
        /// </summary>
        public static CSSceneLoader Loader(bool dataFromAssetBundle) => Loader(dataFromAssetBundle ? typeof(CSSceneDeserializerDataProvider_AssetBundle) : typeof(CSSceneDeserializerDataProvider_Resources));

        public static CSSceneLoader Loader(Type dataProvider)
        {
            var loader = ScriptableObject.CreateInstance<CSSceneLoader>();
            // The provider type is known only at run time, so the generic CreateInstance<T> is
            // closed over it through reflection.
            SceneBuilder.SetField(loader, "runtimeSceneDataProvider", typeof(ScriptableObject).GetMethod("CreateInstance").MakeGenericMethod(dataProvider).Invoke(null, null));
            SceneBuilder.SetField(loader, "runtimePrefabsProvider", ScriptableObject.CreateInstance<CSSceneDeserializerPrefabsProvider_AssetBundle>());
            return loader;
        }
    }

    public class SceneDataTests : EngineTest
    {
        /// <summary>
        /// The same level is loaded once through each of the three data providers.
        /// </summary>
        [Theory]
        [InlineData(typeof(CSSceneDeserializerDataProvider_Resources))]
        [InlineData(typeof(CSSceneDeserializerDataProvider_AssetBundle))]
        [InlineData(typeof(CSSceneDeserializerDataProvider_StreamingAssets))]
        public void LoadSceneRebuildsTheLevelSetsSavedValuesResolvesReferencesAndTellsListeners(Type dataProvider)
        {
            TestLevel.Prefab("Crate", typeof(Crate));
            var data = new SceneData();
            // CrateA's prefab name has a folder, "Props/", so it is expected under a flagged
            // "Props" object; its values are weight 5, RefID 10, a reference to RefID 11, and
            // label "heavy".
            data.sceneDataPrefabs.Add(TestLevel.Place("Props/Crate", "CrateA", new Vector3(1, 2, 0), TestLevel.Value(1, 5f), TestLevel.Value(2, 10), TestLevel.Value(3, 11), TestLevel.Value(4, "heavy")));
            // CrateB sets only RefID 11, so weight stays 1, label stays "prefab" and its reference
            // stays null.
            var b = TestLevel.Place("Crate", "CrateB", new Vector3(-1, 0, 0), TestLevel.Value(2, 11));
            // A nested placement becomes a child of CrateB, and it must receive the listener calls
            // too.
            b.sceneDataPrefabs.Add(TestLevel.Place("Crate", "Inner", Vector3.zero));
            data.sceneDataPrefabs.Add(b);
            TestLevel.Save("Levels/level1", data);
            Make<ZALVETIA.FileSystem.FileSystem>("FileSystem", null, ("implementation", ScriptableObject.CreateInstance<MonoFileSystemHandler>()));
            Make<CheatGui>("Cheats");
            Make<CheatGUIUpdaterOnLevelDeserialized>("CheatsUpdater");
            var deserializer = Make<SceneDeserializer>("Level", null, ("_sceneLoader", TestLevel.Loader(dataProvider)));
            var done = 0;
            // Registered before loading and expected to run exactly once when the level finishes.
            SceneDeserializer.CallOnSceneDeserialized(() => done++);
            Frames(1);

            // The second argument is the error callback, and it throws so that any load failure
            // fails the test.
            deserializer.LoadScene("Levels/level1", () => throw new Exception("load failed"));
            // Polls for up to 20 frames until the deserializer reports it is done.
            for (var i = 0; i < 20 && !SceneDeserializer.DeSerialized; i++)
                Frames(1);

            Assert.Equal(1, done);
            var root = CSSceneSerialization.GetDeserializationRootObject();
            Assert.True(root.activeSelf);
            var props = root.transform.Find("Props");
            Assert.NotNull(props.GetComponent<CSSceneSerializerRuntimeHierarchyObjectFlag>());
            var a = props.Find("CrateA").GetComponent<Crate>();
            var crateB = root.transform.Find("CrateB").GetComponent<Crate>();
            // The z angle is rounded because the Euler angle read back from the rotation may not
            // be exactly 90.
            Assert.Equal((new Vector3(1, 2, 0), Vector3.one * 2, 90f), (a.transform.localPosition, a.transform.localScale, Mathf.Round(a.transform.localEulerAngles.z)));
            Assert.Equal((5f, 5f, "heavy", 10), (a.weight, a.weightAtAwake, a.Label, a.RefID));
            Assert.Same(crateB, a.other);
            Assert.Null(crateB.other);
            Assert.Equal((1f, "prefab"), (crateB.weight, crateB.Label));
            var inner = crateB.transform.Find("Inner").GetComponent<Crate>();
            Assert.All(new[] { a, crateB, inner }, c => Assert.Equal((1, 1), (c.objectCalls, c.sceneCalls)));
            // The debug window was refreshed for the loaded level.
            Frames(1);
            // The debug window labels an object with its type and then its display name in
            // brackets.
            Assert.Contains("Label \"Crate (CrateA)\"", GUI.Drawn.Select(c => c.ToString()));
        }

        [Fact]
        public void AMissingFileOrPrefabReportsThroughOnError()
        {
            var data = new SceneData();
            data.sceneDataPrefabs.Add(TestLevel.Place("Missing", "M", Vector3.zero));
            TestLevel.Save("broken", data);
            var loader = TestLevel.Loader(false);
            var errors = 0;
            Frames(1);

            // No file exists under this name, and "broken" refers to a prefab that was never
            // registered; each should call the error callback once and never the success callback.
            loader.LoadScene("no-such-level", () => throw new Exception("loaded"), () => errors++);
            Frames(3);
            loader.LoadScene("broken", () => throw new Exception("loaded"), () => errors++);
            Frames(5);

            Assert.Equal(2, errors);

            // The level's deserializer takes a new load after a failed one.
            var deserializer = Make<SceneDeserializer>("Level", null, ("_sceneLoader", loader));
            Frames(1);
            deserializer.LoadScene("no-such-level", () => errors++);
            Frames(3);
            deserializer.LoadScene("broken", () => errors++);
            Frames(5);
            Assert.Equal(4, errors);
        }

        [Fact]
        public void MetaDataCacheReturnsTheHeaderPairsOnceLoadedAndKeepsThem()
        {
            TestLevel.Save("meta-level", new SceneData(), new KeyValuePair<string, string>("title", "Bridge 1"));
            Make<CSSceneMetaDataCache>("Meta", null, ("cSSceneLoader", TestLevel.Loader(false)));
            List<KeyValuePair<string, string>> late = null;
            Frames(1);

            // The first request finds nothing cached yet, so it returns null and later hands the
            // pairs to the callback.
            Assert.Null(CSSceneMetaDataCache.GetMetaData("meta-level", (name, pairs) => late = pairs));
            Frames(3);

            Assert.Equal("Bridge 1", late.Single(p => p.Key == "title").Value);
            // Once loaded, both the callback form and the Task form return the same cached list
            // instance.
            Assert.Same(late, CSSceneMetaDataCache.GetMetaData("meta-level", null));
            Assert.Same(late, CSSceneMetaDataCache.GetMetaData("meta-level").Result);

            // A level with no data file gives null to its waiters, and a later request loads again.
            var missing = CSSceneMetaDataCache.GetMetaData("meta-later");
            Frames(3);
            Assert.True(missing.IsCompleted);
            Assert.Null(missing.Result);
            // Saving the level afterwards and asking again must read the file anew instead of
            // keeping the null result.
            TestLevel.Save("meta-later", new SceneData(), new KeyValuePair<string, string>("title", "Bridge 2"));
            var later = CSSceneMetaDataCache.GetMetaData("meta-later");
            Frames(3);
            Assert.Equal("Bridge 2", later.Result.Single().Value);
        }

        [Fact]
        public void ScreenshotFramesTheCountedRenderersAndWritesAPngOfThatSize()
        {
            var level = new GameObject("Level");
            Renderer Add(string name, Transform parent, Vector3 center, Vector3 size, int layer = 0)
            {
                var go = new GameObject(name) { layer = layer };
                go.transform.SetParent(parent ?? level.transform);
                var renderer = go.AddComponent<Renderer>();
                renderer.bounds = new Bounds(center, size);
                return renderer;
            }
            // Only Deck should set the frame. OtherLayer is on layer 5, which the culling mask
            // leaves out; Smoke has a ParticleSystem; and Cloud sits under the ignored
            // "Background" object.
            Add("Deck", null, Vector3.zero, new Vector3(10, 4, 1));
            Add("OtherLayer", null, Vector3.zero, new Vector3(100, 100, 1), 5);
            Add("Smoke", null, Vector3.zero, new Vector3(100, 100, 1)).gameObject.AddComponent<ParticleSystem>();
            Add("Cloud", new GameObject("Background").transform, Vector3.zero, new Vector3(100, 100, 1)).transform.parent.SetParent(level.transform);
            var config = ScriptableObject.CreateInstance<RendererBoundsScreenshotGrabber_Config>();
            config.culling = ~(1 << 5);
            config.borderPercent = 0.25f;
            config.ignoredSceneObjectsByName.Add("Background");
            var path = Path.Combine(DataPath, "level.png");

            CSSceneScreenshotGrabber.Grab(path, level, config);

            // 10 x 4 units, a quarter more, at 40 pixels a unit: 500 x 200
            var png = File.ReadAllBytes(path);
            // The eight-byte PNG signature.
            Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
            // The IHDR width and height are big-endian ints at offsets 16 and 20, after the
            // signature, the chunk length and the chunk type.
            Assert.Equal((500, 200), (ReadInt(png, 16), ReadInt(png, 20)));
            var pixels = new MemoryStream();
            // IHDR ends at offset 33 (8 + 4 + 4 + 13 data + 4 CRC), so the next chunk's length is
            // read there and its data starts at 41; this read expects that chunk to hold all the
            // image data.
            new ZLibStream(new MemoryStream(png, 41, ReadInt(png, 33)), CompressionMode.Decompress).CopyTo(pixels);
            // Each of the 200 rows has one filter byte and 500 RGB pixels at 3 bytes each, which
            // gives 300200 bytes.
            Assert.Equal(200 * (1 + 500 * 3), pixels.Length);
            // The temporary grabber object must be gone, and the single render texture must
            // compare equal to null, which for an engine object means destroyed.
            Assert.Null(GameObject.Find("Screengrabber"));
            Assert.True(RenderTexture.Made.Single() == null);
        }

        /// <summary>
        /// Reads a big-endian 32-bit int, the byte order PNG uses.
        /// </summary>
        private static int ReadInt(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

        [Fact]
        public void MarkAsPrefabInstanceReusesTheMarker()
        {
            var go = new GameObject("Placed");
            // The second call is expected to reuse the marker added by the first and overwrite its
            // source name, so the object keeps a single marker.
            var first = CSSceneSerializerRuntimePrefabInstance.MarkAsPrefabInstance(go, "Crate");
            var second = CSSceneSerializerRuntimePrefabInstance.MarkAsPrefabInstance(go, "Barrel");

            Assert.Same(first, second);
            Assert.Equal("Barrel", second.prefabSourceName);
            Assert.Single(go.GetComponents<CSSceneSerializerRuntimePrefabInstance>());
        }
    }
}
