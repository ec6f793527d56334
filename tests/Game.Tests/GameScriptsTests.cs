/*
 * Builds the scene scripts in code, drives them through frames, physics steps and fake collision
 * callbacks, and checks what the stubs record: AudioController.Played, Shader.Globals,
 * RenderSettings, materials and transforms. Each test inherits a fresh scene and data folder from
 * EngineTest, and the constructor also resets gravity and the static sound log. Objects made with
 * Make or MakeWith wake with their serialized fields already set. Most checks then run one or more
 * Frames first, so the scripts' start and update code has run before anything is asserted.
 */
using System.Collections.Generic;
using System.Linq;
using CS.AudioToolkit;
using Example;
using GALDAVIA.Entities.Humanoid;
using GALDAVIA.Sim;
using GALDAVIA.StimulusSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZALVETIA.Essentials.States;
using ZALVETIA.GameSDK.ConsistentPhysics;
using ZALVETIA.GameSDK.Instruction;

namespace Game.Tests
{
    /// <summary>
    /// The scene scripts of 011: sound, physics helpers, rendering values, demo switches and the stress
    /// test, each built in code as its scene holds it.
    /// </summary>
    public class GameScriptsTests : EngineTest
    {
        /// <summary>
        /// Runs after EngineTest's constructor has reset the host. Physics2D.gravity and
        /// AudioController.Played are static, so without this a former test's gravity or played
        /// sounds would leak into the next test's positions and sound lists.
        /// </summary>
        public GameScriptsTests()
        {
            Physics2D.gravity = Vector2.zero;
            AudioController.Played.Clear();
        }

        /// <summary>
        /// One ContactPoint2D per tuple, with its point and normal impulse; for example, two tuples
        /// give a collision with two contacts and the given relative velocity.
        /// </summary>
        private static Collision2D Hit(Vector2 velocity, params (Vector2 point, float impulse)[] contacts) => new Collision2D
        {
            relativeVelocity = velocity,
            contacts = contacts.Select(c => new ContactPoint2D { point = c.point, normalImpulse = c.impulse }).ToArray()
        };

        /// <summary>The engine's collision callback, on every script of the object.</summary>
        private static void Collide(Component target, Collision2D collision)
        {
            // OnCollisionEnter2D is looked up only among non-public instance methods, so a script
            // declaring it public would be skipped; the ?. skips scripts that have no such method.
            foreach (var script in target.GetComponents<MonoBehaviour>())
                script.GetType().GetMethod("OnCollisionEnter2D", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.Invoke(script, new object[] { collision });
        }

        /// <summary>
        /// The audio ids in the order they were played.
        /// </summary>
        private static string[] Played() => AudioController.Played.Select(p => p.audioID).ToArray();

        [Fact]
        public void Sound()
        {
            // Ids through the audio event handler, at full volume, on a parent if given.
            var handler = Make<AudioEventHandler_AudioTK>("Audio");
            // One frame lets the handler start before it is asked to play.
            Frames(1);
            handler.Play("Click");
            // The empty id plays nothing: the assertion below lists only Click and Door.
            handler.Play("");
            handler.Play("Door", handler.transform);
            Assert.Equal(new[] { "Click", "Door" }, Played());
            Assert.Same(handler.transform, AudioController.Played[1].parent);

            // A humanoid's body part hit hard plays the highest threshold's sound on the capsule.
            var humanoid = EntitiesTests.Humanoid<PhysicsEntity_Humanoid>("Humanoid", 0f, 0f);
            var arm = SceneBuilder.Child(humanoid.gameObject, "Arm").AddComponent<BodyPart>();
            // Thresholds 1 and 5; the hit below has impulse 6, above both, so the higher one's
            // Crack is expected.
            Make<HumanoidSound>("Sound", humanoid.transform, ("impactAudioItems", new List<HumanoidSound.ThresholdAudioItem>
            {
                new HumanoidSound.ThresholdAudioItem { threshold = 1f, audioItem = "Thud" },
                new HumanoidSound.ThresholdAudioItem { threshold = 5f, audioItem = "Crack" },
            }), ("died", "Death"));
            // Sounds played while the objects start up are cleared so only the hit's sounds are
            // checked.
            Frames(2);
            AudioController.Played.Clear();
            Collide(arm, Hit(Vector2.zero, (Vector2.zero, 6f)));
            Assert.Equal(new[] { "Crack" }, Played());

            // A prop's impact: the averaged impulse picks the sound; a fast one spawns an audio stimulus.
            var stimulus = new GameObject("Stimulus");
            // Kept inactive so it serves as the template that the spawner copies.
            stimulus.SetActive(false);
            stimulus.AddComponent<AudioStimulus_Source>();
            var prop = Make<ImpactSound>("Crate", null, ("impactAudioItems", new List<ImpactSound.ThresholdAudioItem>
            {
                new ImpactSound.ThresholdAudioItem { threshold = 1f, audioItem = "Soft" },
                new ImpactSound.ThresholdAudioItem { threshold = 5f, audioItem = "Hard" },
            }));
            SceneBuilder.Add<AudioStimulusSpawner_Impact>(prop.gameObject, ("audioSourcePrefab", stimulus));
            AudioController.Played.Clear();
            // Impulses 2 and 6 average to 4, which is past threshold 1 but not 5, so Soft plays;
            // its position (2, 0, 0) is the midpoint of the contact points at x 1 and x 3.
            Collide(prop, Hit(new Vector2(5f, 0f), (new Vector2(1f, 0f), 2f), (new Vector2(3f, 0f), 6f)));
            Assert.Equal(("Soft", new Vector3(2f, 0f, 0f)), (AudioController.Played.Single().audioID, AudioController.Played[0].position));
            var spawned = GameObject.Find("AudioSources").transform.GetChild(0).GetComponent<AudioStimulus_Source>();
            Assert.Equal((1.5f, new Vector3(1f, 0f, 0f)), (spawned.Volume, spawned.transform.position));
            // A slow hit with impulse 0.5, below every threshold, adds no second spawned source.
            Collide(prop, Hit(new Vector2(1f, 0f), (Vector2.zero, 0.5f)));
            Assert.Equal(1, GameObject.Find("AudioSources").transform.childCount);

            // Music by weight: a weight of 0 is never picked.
            var music = new LevelMusicPacket { audioItems = new List<LevelMusicPacket.MusicProbability>
            {
                new LevelMusicPacket.MusicProbability { audioItem = "Calm", probability = 0f },
                new LevelMusicPacket.MusicProbability { audioItem = "Battle", probability = 1f },
            } };
            // Builds the weighted list that GetRandomElement draws from; with weights 0 and 1 the
            // draw can only be Battle, so the check is deterministic.
            music.InitializeProbabilityList();
            Assert.Equal("Battle", music.GetRandomElement());
        }

        [Fact]
        public void PhysicsHelpers()
        {
            // A cannonball starts with direction times speed.
            var ball = new GameObject("Ball");
            ball.SetActive(false);
            var body = ball.AddComponent<Rigidbody2D>();
            SceneBuilder.Add<Cannonball>(ball, ("direction", new Vector2(2f, 0f)), ("speed", 3f));
            ball.SetActive(true);
            // One physics step lets the cannonball set its velocity: direction (2, 0) times speed
            // 3 gives (6, 0).
            PhysicsStepper.Simulate();
            Assert.Equal(new Vector2(6f, 0f), body.velocity);

            // The capsule spans its bodies plus its end cap, up to its first height.
            var (a, b) = (new GameObject("A").AddComponent<Rigidbody2D>(), new GameObject("B").AddComponent<Rigidbody2D>());
            // A stays at the origin, so the two bodies are 1 apart.
            b.position = new Vector2(0f, 1f);
            var capsuleCollider = new GameObject("Capsule").AddComponent<CapsuleCollider2D>();
            capsuleCollider.size = new Vector2(0.4f, 2f);
            var capsule = Make<ExpandingCapsuleCollider>("Expanding", null, ("capsuleCollider", capsuleCollider), ("rigidbody1", a), ("rigidbody2", b));
            capsule.ConsistentUpdate();
            // Bodies 1 apart give a height of 1.2 on a capsule 0.4 wide.
            Assert.Equal(1.2f, capsuleCollider.size.y, 4);
            b.position = new Vector2(0f, 5f);
            capsule.ConsistentUpdate();
            // Bodies 5 apart would pass the first height of 2, so the size stops at 2.
            Assert.Equal(2f, capsuleCollider.size.y, 4);

            // A rider on a pickup falls off once tilted past the angle limit (the start's scene holds the handler).
            Program.BuildStartScene().Load();
            Frames(1);
            var rider = EntitiesTests.Humanoid<PhysicsEntity_Humanoid>("Rider", 0f, 0f);
            // The rider's state field is set directly so it starts out riding the pickup.
            SceneBuilder.SetField(rider, "state", new HumanoidState(Intent.RidingPickup, PhysicsSetup.Capsule));
            var vehicle = new GameObject("Pickup").AddComponent<Rigidbody2D>();
            Make<HumanoidVehicleAttachment>("Attachment", null, ("vehicleBody", vehicle), ("humanoidBody", rider.Capsule.TopRigidbody));
            rider.Capsule.TopRigidbody.rotation = 20f;
            PhysicsStepper.Simulate();
            Assert.Equal(Intent.RidingPickup, rider.State.Intent);
            // 20 degrees keeps the rider on and 35 throws it into ragdoll, so the angle limit lies
            // between them.
            rider.Capsule.TopRigidbody.rotation = 35f;
            PhysicsStepper.Simulate();
            Assert.Equal(Intent.Ragdoll, rider.State.Intent);
        }

        [Fact]
        public void SceneScripts()
        {
            // Environment values reach the shader globals, the fog and the shadows; the shadow intensity is
            // put back on disable.
            var shadows = Make<SharpShadowsToolkit.ShowSharpShadows>("Shadows");
            var light = Make<Light>("Sun");
            var environment = Make<EnvironmentSettings>("Environment", null, ("showSharpShadows", shadows), ("directionalLight", light),
                ("lightColor", Color.red), ("skyHazePosition", new Vector2(1f, 2f)), ("useFog", true), ("fogMode", EnvironmentSettings.FogModeEnum.Linear));
            // Shader.Globals holds object, so the expected Vector4 is boxed; the haze position (1,
            // 2) arrives widened with z and w at 0.
            Assert.Equal((Color.red, (object)new Vector4(1f, 2f, 0f, 0f), true, FogMode.Linear, 0.4f),
                (light.color, Shader.Globals["HazePosition"], RenderSettings.fog, RenderSettings.fogMode, shadows.settings.shadowIntensity));
            environment.enabled = false;
            Assert.Equal(1f, shadows.settings.shadowIntensity);
            var point = Make<PointLight>("Lamp", null, ("parameterName", "PointLight2"));
            // The lamp's x scale of 3 is what the PointLight2Range global is expected to carry
            // after a frame.
            point.transform.localScale = new Vector3(3f, 1f, 1f);
            SceneBuilder.SetField(point, "animated", true);
            Frames(1);
            Assert.Equal(3f, Shader.Globals["PointLight2Range"]);

            // Material values: alpha on the renderer's own copies, the text mask on the shared font material.
            var renderer = new GameObject("Quad").AddComponent<Renderer>();
            var shared = new Material();
            // Only the shared material is set; the fade script is expected to leave it at 0 and
            // write 0.5 to renderer.material's copy.
            renderer.sharedMaterials = new[] { shared };
            Make<SetMaterialAlpha>("Fade", null, ("alpha", 0.5f), ("renderers", new[] { renderer }));
            // The TextMeshProUGUI component is added before the mask so it exists when the mask
            // wakes.
            var mask = MakeWith<ControlTextMask>("Mask", typeof(TextMeshProUGUI), ("wipePosition", 0.25f));
            Frames(1);
            Assert.Equal((0f, 0.5f), (shared.GetFloat("_Alpha"), renderer.material.GetFloat("_Alpha")));
            Assert.Equal((1f, 0.25f), (mask.GetComponent<TextMeshProUGUI>().fontSharedMaterial.GetFloat("_MaskInverse"), mask.GetComponent<TextMeshProUGUI>().fontSharedMaterial.GetFloat("_MaskWipeControl")));

            // Motion: the rotator turns about the down axis; the follower keeps its offset to the main camera.
            var rotator = Make<Rotator>("Rotator", null, ("rotationSpeed", 60f));
            var camera = Make<Camera>("Camera");
            // Tagged after creation; the follower is made next and finds it as the main camera.
            camera.tag = "MainCamera";
            var follower = Make<SyncPositionWithMainCam>("Follower");
            // The follower is at (1, 1, 0) and the camera has not moved, so the offset kept is (1,
            // 1, 0); moving the camera to (5, 0, 0) then puts the follower at (6, 1, 0).
            follower.transform.position = new Vector3(1f, 1f, 0f);
            Frames(1);
            camera.transform.position = new Vector3(5f, 0f, 0f);
            Frames(1);
            Assert.Equal(new Vector3(6f, 1f, 0f), follower.transform.position);
            // eulerAngles.y comes back in 0..360, so a value above 180 is shifted down by 360 to
            // compare with a negative turn about the down axis.
            Assert.Equal(-2f, rotator.transform.rotation.eulerAngles.y > 180f ? rotator.transform.rotation.eulerAngles.y - 360f : rotator.transform.rotation.eulerAngles.y, 2);

            // The explosion switch keeps one child active, steps with E and Q and shakes the camera.
            var shake = Make<CameraShake>("Shake");
            var switcher = Make<ExplosionSwitch>("Explosions", null, ("cameraShake", shake));
            foreach (var name in new[] { "Small", "Big" })
                SceneBuilder.Child(switcher.gameObject, name);
            Frames(1);
            // Q is held for exactly one frame and cleared right after, so the switch steps once.
            Input.KeysDown.Add(KeyCode.Q);
            Frames(1);
            Input.KeysDown.Clear();
            // After one step the index is 1, and only the second child, Big, is active.
            Assert.Equal((1, false, true), (switcher.selectedExplosion, switcher.transform.GetChild(0).gameObject.activeSelf, switcher.transform.GetChild(1).gameObject.activeSelf));
            Assert.NotEqual(Vector3.zero, shake.transform.localPosition);
            // Thirty frames are enough for the shake to end and the local position to return to
            // zero.
            Frames(30);
            Assert.Equal(Vector3.zero, shake.transform.localPosition);

            // The mesh is rebuilt on load.
            var mesh = new GameObject("Mesh");
            // Both components are added while inactive, so the fix script finds the modeler when
            // the object wakes; the build count of 1 shows one rebuild on activation.
            mesh.SetActive(false);
            var modeler = mesh.AddComponent<tripolygon.UModeler.UModeler>();
            mesh.AddComponent<FixUModelerMesh>();
            mesh.SetActive(true);
            Assert.Equal(1, modeler.BuildCount);

            // The cheat runs the intro block of the instruction machine.
            Make<StateManager>("States", null, ("layerDefinitions", Program.LayerDefinitions(("Menu", "Main", new[] { "Main", "Intro" }))));
            // Two semicolon-separated blocks, Intro and Outro, each setting a state on the Menu
            // layer.
            Make<InstructionMachineHandler_CSV>("Instructions", null, ("instructionsCsv", new TextAsset("Intro;SetState;Menu;Intro\nOutro;SetState;Menu;Main")));
            var cheat = Make<CheatStartSequence>("Cheat");
            Frames(2);
            // StartSequence is private, so it is invoked through reflection after two frames have
            // let the state and instruction systems start.
            typeof(CheatStartSequence).GetMethod("StartSequence", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(cheat, null);
            Frames(1);
            Assert.Equal("Intro", Object.FindObjectOfType<StateManager>().GetState("Menu"));

            // Escape asks the player to quit.
            Make<Quit>("Quit");
            Input.KeysDown.Add(KeyCode.Escape);
            Frames(1);
            // QuitRequested is a non-public static property of the Application stub, read through
            // reflection.
            Assert.True((bool)typeof(Application).GetProperty("QuitRequested", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
        }

        [Fact]
        public void StressTest()
        {
            var parent = new GameObject("Walkers");
            var prefabs = new GameObject("Prefabs");
            // The prefab's holder stays inactive so the walker template never runs or moves
            // itself.
            prefabs.SetActive(false);
            var prefab = SceneBuilder.Child(prefabs, "Walker");
            prefab.AddComponent<Rigidbody2D>();
            // The test handler spawns its three walkers under the Walkers parent.
            var handler = Make<TestHandler>("Test", null, ("instantiationParent", parent.transform), ("prefab", prefab), ("testCount", 3));
            var start = MakeWith<StartTestButton>("Start", typeof(Button));
            var more = MakeWith<TestModeCountButton>("More", typeof(Button), ("value", -1), ("autoSpawn", true));
            var jobs = MakeWith<TestModeToggle>("Jobs", typeof(Toggle), ("testMode", TestHandler.TestMode.Job));
            var count = MakeWith<TestCountText>("Count", typeof(Text));
            Frames(2);

            // Behaviour mode: one walker script each, moving along +x.
            start.GetComponent<Button>().onClick.Invoke();
            Frames(1);
            Assert.Equal(3, parent.transform.childCount);
            var first = parent.transform.GetChild(0).GetComponent<Rigidbody2D>();
            var x = first.position.x;
            Frames(1);
            // The walker moved along +x during one frame.
            Assert.True(first.position.x > x);
            Assert.NotNull(first.GetComponent<TestWalkerBehaviour>());

            // Job mode after a restart: no walker scripts, the job moves them; one fewer on the count button.
            jobs.GetComponent<Toggle>().isOn = true;
            start.GetComponent<Button>().onClick.Invoke();
            // The count button lowers the test count by one; autoSpawn lets it respawn, so 2
            // walkers and the text "2" are expected.
            more.GetComponent<Button>().onClick.Invoke();
            Frames(2);
            Assert.Equal((2, "2"), (parent.transform.childCount, count.GetComponent<Text>().text));
            first = parent.transform.GetChild(0).GetComponent<Rigidbody2D>();
            // In job mode the walkers carry no walker script; their movement must come from the
            // job.
            Assert.Null(first.GetComponent<TestWalkerBehaviour>());
            x = first.position.x;
            Frames(1);
            Assert.True(first.position.x > x);
            // Keeping the count rebuilds the job's arrays; the job goes on moving them.
            handler.PreserveObjectCount();
            x = first.position.x;
            Frames(1);
            Assert.True(first.position.x > x);
        }
    }
}
