/*
 * Builds level pieces in code and checks the physics entities against them. Systems adds the
 * level's system components, Ground makes a 20 by 1 capsule collider on layer 8, and Humanoid
 * assembles a humanoid from capsule, ragdoll and gibbed parts, setting their serialized fields
 * through SceneBuilder while the root is inactive. Tests then advance whole frames through Frames,
 * which let components start, and run physics steps through PhysicsStepper.Simulate. They cover
 * the registry and the counters, snapshot restore, flipping and control, the humanoid state table,
 * and the start of the physics loop when a level loads.
 */
using System.Collections.Generic;
using System.Linq;
using CS.BridgeGameSDK;
using Example;
using GALDAVIA.Entities;
using GALDAVIA.Entities.Damage;
using GALDAVIA.Entities.Humanoid;
using UnityEngine;
using Xunit;
using ZALVETIA.GameSDK.ConsistentPhysics;
using ZALVETIA.Serializer;

namespace Game.Tests
{
    /// <summary>A level's timer: triggers once.</summary>
    public class LevelTimer : ITimer
    {
        public float EndTime { get; set; }
        public bool HasTriggered { get; private set; }
        /// <summary>
        /// Counts every Trigger call, while HasTriggered only shows the first, so a repeated
        /// trigger can be seen.
        /// </summary>
        public int Triggers;
        public void Trigger() { HasTriggered = true; Triggers++; }
    }

    /// <summary>
    /// The entities and the consistent physics loop: a level's systems and humanoids built in code (ground on
    /// layer 8, humanoid bodies on layer 9), stepped by PhysicsStepper; the 2D bodies are the plain
    /// stand-in's (no contacts; gravity off unless a test turns it on).
    /// </summary>
    public class EntitiesTests : EngineTest
    {
        /// <summary>
        /// Ground objects go on this layer and the humanoid's _groundedCheckLayerMask is 1 &lt;&lt;
        /// 8, so ground checks see them; humanoid parts on layer 9 fall outside the mask.
        /// </summary>
        private const int GroundLayer = 8;

        public EntitiesTests()
        {
            // Runs after the base constructor's reset; with zero gravity, bodies stay where a test
            // puts them.
            Physics2D.gravity = Vector2.zero;
        }

        internal static GameObject Systems()
        {
            // One object holds all the systems; the first test reads
            // PhysicsEntitiesRegistry.instance right after this returns, before any frame runs.
            var go = new GameObject("InGame");
            go.AddComponent<PhysicsEntitiesRegistry>();
            go.AddComponent<TimerHandler>();
            go.AddComponent<JiggleHingeBarHandler>();
            go.AddComponent<PhysicsObjectMover_LinearHumanoid>();
            go.AddComponent<PhysicsObjectMover_Portal>();
            return go;
        }

        internal static void Steps(int count)
        {
            for (var i = 0; i < count; i++)
                PhysicsStepper.Simulate();
        }

        /// <summary>Ground whose top is at y = top; dynamic if asked.</summary>
        internal static Collider2D Ground(float top, bool dynamic = false, float x = 0f)
        {
            var go = new GameObject("Ground") { layer = GroundLayer };
            // The collider is 1 high, so a centre at top - 0.5 puts its upper edge at top;
            // Ground(0) spans y = -1 to 0.
            go.transform.position = new Vector3(x, top - 0.5f, 0f);
            var rb = go.AddComponent<Rigidbody2D>();
            rb.bodyType = dynamic ? RigidbodyType2D.Dynamic : RigidbodyType2D.Static;
            var collider = go.AddComponent<CapsuleCollider2D>();
            (collider.size, collider.direction) = (new Vector2(20f, 1f), CapsuleDirection2D.Horizontal);
            return collider;
        }

        private static GameObject Part(string name, Transform parent, float x, float y)
        {
            // Layer 9 keeps every humanoid part out of the grounded check's mask.
            var go = new GameObject(name) { layer = 9 };
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        private static Rigidbody2D Body(GameObject go, float inertia = 0.1f)
        {
            var rb = go.AddComponent<Rigidbody2D>();
            // The default 0.1 lets the first test tell a body that keeps its own inertia apart
            // from the pelvis bodies, which initialization sets to 0.13.
            rb.inertia = inertia;
            return rb;
        }

        private static SliderJoint2D Slider(GameObject go, Rigidbody2D connected, float max)
        {
            var joint = go.AddComponent<SliderJoint2D>();
            joint.connectedBody = connected;
            joint.limits = new JointTranslationLimits2D { min = 0f, max = max };
            return joint;
        }

        /// <summary>
        /// A humanoid prefab as a level holds it: root entity with melee and gap agents; a Capsule child
        /// (bottom capsule body with its collision sensor, top circle body, slider joint); a Ragdoll child
        /// (foot, two pelvis bodies joined by a hinge, head, expanding capsules, body parts mapping); Gibbed.
        /// </summary>
        internal static T Humanoid<T>(string name, float x, float y, bool flipped = false, BodyParts bodyParts = null) where T : PhysicsEntity_Humanoid
        {
            var root = new GameObject(name);
            // The root stays inactive while building so that no component wakes before all its
            // fields are set; the SetActive(true) at the end wakes them all at once.
            root.SetActive(false);
            root.transform.position = new Vector3(x, y, 0f);
            var humanoid = root.AddComponent<T>();
            var melee = SceneBuilder.Add<MeleeAgent>(root, ("humanoid", humanoid));
            var gap = root.AddComponent<GapAgent>();
            // One curve, from 4 at 0 down to 0 at 1, serves as both the force curve and the speed
            // curve of the capsule and the ragdoll.
            var curve = new AnimationCurve(new Keyframe(0f, 4f), new Keyframe(1f, 0f));

            var capsuleGo = Part("Capsule", root.transform, 0f, 0f);
            // Bottom at 0.25 and Top at 1.25 are one unit apart, the same as the max limit of the
            // slider joint built below.
            var bottom = Part("Bottom", capsuleGo.transform, 0f, 0.25f);
            var top = Part("Top", capsuleGo.transform, 0f, 1.25f);
            var (bottomRb, topRb) = (Body(bottom), Body(top));
            var bottomCollider = bottom.AddComponent<CapsuleCollider2D>();
            var topCollider = top.AddComponent<CircleCollider2D>();
            topCollider.radius = 0.25f;
            Part("Sensor", bottom.transform, 0f, 0f).AddComponent<CollisionSensor>();

            var ragdollGo = Part("Ragdoll", root.transform, 0f, 0f);
            var foot = Part("Foot", ragdollGo.transform, 0f, 0.25f);
            var bottomPelvis = Part("BottomPelvis", ragdollGo.transform, 0f, 0.75f);
            // Both pelvis bodies start at the same point and are joined by the hinge below; the
            // head and the foot each slide up to 0.5 from them.
            var topPelvis = Part("TopPelvis", ragdollGo.transform, 0f, 0.75f);
            var head = Part("Head", ragdollGo.transform, 0f, 1.25f);
            var (footRb, bottomPelvisRb, topPelvisRb, headRb) = (Body(foot), Body(bottomPelvis), Body(topPelvis), Body(head));
            var (footCollider, headCollider) = (foot.AddComponent<CapsuleCollider2D>(), head.AddComponent<CapsuleCollider2D>());
            var hinge = topPelvis.AddComponent<HingeJoint2D>();
            hinge.connectedBody = bottomPelvisRb;
            hinge.motor = new JointMotor2D { motorSpeed = 90f };
            hinge.useMotor = false;
            hinge.limits = new JointAngleLimits2D { min = -10f, max = 90f };
            var footCapsule = SceneBuilder.Add<ExpandingCapsuleCollider>(foot, ("capsuleCollider", footCollider), ("rigidbody1", footRb), ("rigidbody2", bottomPelvisRb));
            var headCapsule = SceneBuilder.Add<ExpandingCapsuleCollider>(head, ("capsuleCollider", headCollider), ("rigidbody1", headRb), ("rigidbody2", topPelvisRb));

            var capsule = SceneBuilder.Add<Capsule>(capsuleGo, ("physicsEntity_Humanoid", humanoid), ("gapAgent", gap),
                ("_topRigidbody", topRb), ("_bottomRigidbody", bottomRb), ("_topCircleCollider", topCollider), ("_bottomCapsuleCollider", bottomCollider),
                ("sliderJoint", Slider(bottom, topRb, 1f)), ("expandForceCurve", curve), ("expandSpeedCurve", curve),
                ("jumpPhysicsMaterial", new PhysicsMaterial2D { name = "Jump" }), ("meleeNoisePrefab", new GameObject("MeleeNoisePrefab")));
            var ragdoll = SceneBuilder.Add<Ragdoll>(ragdollGo, ("physicsEntity_Humanoid", humanoid), ("capsule", capsule),
                ("_topRigidbody", headRb), ("_topPelvisRigidbody", topPelvisRb), ("_bottomPelvisRigidbody", bottomPelvisRb), ("_bottomRigidbody", footRb),
                ("_topCapsuleCollider", headCollider), ("_bottomCapsuleCollider", footCollider),
                ("topSliderJoint", Slider(head, topPelvisRb, 0.5f)), ("bottomSliderJoint", Slider(foot, bottomPelvisRb, 0.5f)), ("hingeJoint", hinge),
                ("topExpandingCapsule", headCapsule), ("bottomExpandingCapsule", footCapsule),
                ("expandingCapsules", new List<ExpandingCapsuleCollider> { headCapsule, footCapsule }),
                ("restingRigidbodies", new List<Rigidbody2D> { footRb, bottomPelvisRb, topPelvisRb, headRb }),
                ("angles", new List<RigidbodiesAngle> { new RigidbodiesAngle { rigidbody1 = topPelvisRb, rigidbody2 = bottomPelvisRb, angle = 90f } }),
                ("expandForceCurve", curve), ("expandSpeedCurve", curve), ("severedPhysicsMaterial", new PhysicsMaterial2D { name = "Severed" }));
            // Capsule and Ragdoll refer to each other, so the capsule's field is set once the
            // ragdoll exists.
            SceneBuilder.SetField(capsule, "ragdoll", ragdoll);
            // bodyParts is null unless the caller passes one.
            SceneBuilder.Add<BodyPartsMapping_Ragdoll>(ragdollGo, ("ragdoll", ragdoll), ("_bodyParts", bodyParts));
            var gibbed = SceneBuilder.Add<Gibbed>(Part("Gibbed", root.transform, 0f, 0f), ("physicsEntity_Humanoid", humanoid), ("ragdoll", ragdoll));

            // The root entity's own references are set last, once every part exists; the mask
            // selects only GroundLayer.
            foreach (var (field, value) in new (string, object)[] { ("_capsule", capsule), ("_ragdoll", ragdoll), ("_gibbed", gibbed), ("_meleeAgent", melee),
                ("_groundedCheckLayerMask", (LayerMask)(1 << GroundLayer)), ("_flipped", flipped) })
                SceneBuilder.SetField(humanoid, field, value);
            root.SetActive(true);
            return humanoid;
        }

        private static List<(HumanoidState from, HumanoidState to)> Record(PhysicsEntity_Humanoid humanoid)
        {
            var changes = new List<(HumanoidState, HumanoidState)>();
            // Each StateChanged adds its (from, to) pair, in order, to the returned list.
            humanoid.StateChanged += (from, to) => changes.Add((from, to));
            return changes;
        }

        /// <summary>
        /// Most states in these tests use the capsule setup, hence the default.
        /// </summary>
        private static HumanoidState S(Intent intent, PhysicsSetup setup = PhysicsSetup.Capsule) => new HumanoidState(intent, setup);

        [Fact]
        public void RegistryKeepsEntitiesInitializesThemAtTheStartRefreshesThemEachStepAndReportsChanges()
        {
            Systems();
            var registry = PhysicsEntitiesRegistry.instance;
            var ground = Ground(0f, dynamic: false);
            var zombie = Humanoid<PhysicsEntity_AI_Zombie>("Zombie", 3f, 0f);
            var human = Humanoid<PhysicsEntity_AI_Human>("Human", -3f, 0f);
            var plain = Make<PhysicsEntity_Base>("Crate");
            // The body is moved off its place so that a later assertion shows initialization puts
            // it back: x = 3 from the entity and y = 0.25 from the Bottom part's offset.
            zombie.Capsule.BottomRigidbody.position = new Vector2(9f, 9f);
            var changes = 0;
            // Changes are counted from here on; the final assertion of 1 shows that only
            // deactivating the human raises Changed in this test.
            registry.Changed += _ => changes++;
            // One frame lets the components start, then two physics steps run.
            Frames(1);
            Steps(2);

            Assert.True(PhysicsStepper.SimulationStarted);
            Assert.True(PhysicsStepper.Step > 0);
            // Initialized at the start: the capsule is placed back under its entity.
            Assert.Equal(new Vector2(3f, 0.25f), zombie.Capsule.BottomRigidbody.position);
            // The ragdoll's foot keeps its own inertia (the pelvis bodies get the configured 0.13).
            Assert.Equal((0.1f, 0.13f), (zombie.Ragdoll.BottomRigidbody.inertia, zombie.Ragdoll.BottomPelvisRigidbody.inertia));
            Assert.Same(zombie, registry.FindByInstanceId(zombie.GetInstanceID()));
            // Results follow creation order; the plain PhysicsEntity_Base appears only in the
            // IPhysicsEntity query.
            Assert.Equal(new PhysicsEntity_AI[] { zombie, human }, registry.GetPhysicsEntities<PhysicsEntity_AI>());
            Assert.Equal(new IPhysicsEntity[] { zombie, human, plain }, registry.GetPhysicsEntities<IPhysicsEntity>());
            // The ground's top is at 0, under the capsule bottom at y 0.25.
            Assert.True(zombie.Grounded);

            // Refreshed each step: the ground goes away, the entity is airborne.
            ground.transform.position = new Vector3(0f, -5f, 0f);
            Steps(2);
            Assert.False(zombie.Grounded);

            // A restored snapshot recomputes the ground from the restored state.
            ZALVETIA.Snapshots.ComponentSnapshotSystem.ClearSnapshots();
            // Snapshot 1 is taken while the entity is airborne. Setting GroundHit afterwards and
            // then restoring shows that Grounded comes from the restored state, not from the field
            // as last set.
            ZALVETIA.Snapshots.ComponentSnapshotSystem.CreateSnapshot(1);
            zombie.GroundHit = new RaycastHit2D { collider = ground };
            ZALVETIA.Snapshots.ComponentSnapshotSystem.RestoreSnapshot(1, true);
            Assert.False(zombie.Grounded);

            human.Active = false;
            Assert.Equal(1, changes);
            plain.gameObject.SetActive(false);
            // A deactivated object drops out of the registry's lookup.
            Assert.Null(registry.FindByInstanceId(plain.GetInstanceID()));
        }

        [Fact]
        public void ALoadedLevelStartsThePhysicsLoopAndANewLevelStartsItAgain()
        {
            var prefab = TestLevel.Prefab("Cannonball", typeof(Rigidbody2D), typeof(Cannonball));
            // Direction (1, 0) times speed 3 gives the velocity x of 3 asserted once the level
            // runs.
            SceneBuilder.SetField(prefab.GetComponent<Cannonball>(), "direction", new Vector2(1f, 0f));
            SceneBuilder.SetField(prefab.GetComponent<Cannonball>(), "speed", 3f);
            var data = new SceneData();
            // displayName "Ball" is the name GameObject.Find looks up after loading.
            data.sceneDataPrefabs.Add(new SceneDataPrefab { prefabName = "Cannonball", displayName = "Ball", scale = Vector3.one });
            TestLevel.Save("Levels/cannon", data);
            Program.BuildStartScene().Load();
            Frames(10);
            // The main menu runs no simulation.
            Assert.False(PhysicsStepper.SimulationStarted);

            var deserializer = Object.FindObjectOfType<SceneDeserializer>();
            Rigidbody2D LoadLevel()
            {
                deserializer.LoadScene("Levels/cannon");
                // Waits at most 20 frames for SceneDeserializer.DeSerialized, then 10 more so the
                // level's objects can start and move.
                for (var i = 0; i < 20 && !SceneDeserializer.DeSerialized; i++)
                    Frames(1);
                Frames(10);
                return GameObject.Find("Ball").GetComponent<Rigidbody2D>();
            }
            var ball = LoadLevel();
            Assert.Equal(3f, ball.velocity.x);
            // An x past 0.3 shows the ball was simulated, not only given its velocity.
            Assert.True(ball.position.x > 0.3f);
            var steps = PhysicsStepper.Step;
            // The next level's cannonball is launched at its own start.
            ball = LoadLevel();
            Assert.Equal(3f, ball.velocity.x);
            // A value between 1 and the first level's count shows that the step counter started
            // over with the new level instead of carrying on.
            Assert.InRange(PhysicsStepper.Step, 1, steps);
        }

        [Fact]
        public void EntityFlipTurnsItsListedChildrenAndLookDirectionAndControlFollowActive()
        {
            Systems();
            // The arm is not parented to the entity; it turns only because it is listed in
            // _flippableChilds.
            var child = new GameObject("Arm").transform;
            var entity = Make<PhysicsEntity_Controlled>("Entity", null, ("_flippableChilds", new List<Transform> { child }));
            Frames(1);
            var controller = PhysicsObjectMover_Portal.instance;

            entity.Flipped = true;
            Frames(1);
            // Compared to 3 decimal places, as the Euler angle is derived from a quaternion.
            Assert.Equal(180f, child.rotation.eulerAngles.y, 3);
            Assert.Equal(GALDAVIA.Directions.Direction.Left, entity.LookDirection);
            Assert.Equal(new Vector2(-1f, 0f), entity.Forward);
            entity.Flipped = false;
            Frames(1);
            Assert.Equal(0f, child.rotation.eulerAngles.y, 3);

            // Being in control needs both the controller to be set and the entity to be active.
            Assert.False(entity.IsInControl(controller));
            entity.EntityController = controller;
            Assert.True(entity.IsInControl(controller));
            entity.Active = false;
            Assert.False(entity.IsInControl(controller));

            // The ground hit's normal gives the tangent, turned clockwise.
            entity.GroundHit = new RaycastHit2D { collider = Ground(0f), normal = new Vector2(0f, 1f) };
            // Normal (0, 1) turned clockwise gives (1, 0).
            Assert.Equal(new Vector2(1f, 0f), entity.GroundTangent);
        }

        [Fact]
        public void CountersFollowTheRegistry()
        {
            var systems = Systems();
            var zombies = systems.AddComponent<PhysicsEntitiesCounter_Zombies>();
            var enemies = systems.AddComponent<PhysicsEntitiesCounter_Enemies>();
            var all = systems.AddComponent<PhysicsEntitiesCounter_Enemies_And_Zombies>();
            // The counters start before any humanoid exists, so they must pick up entities
            // registered later.
            Frames(1);
            var zombie = Humanoid<PhysicsEntity_AI_Zombie>("Zombie", 0f, 0f);
            Humanoid<PhysicsEntity_AI_Human>("Human", 2f, 0f);
            Humanoid<PhysicsEntity_AI_Human>("Human2", 4f, 0f);
            Frames(2);
            // With one zombie and two humans, Enemies counts the 2 humans and the combined counter
            // counts all 3.
            Assert.Equal((1, 1, 2, 2, 3, 3), (zombies.Count, zombies.ActiveCount, enemies.Count, enemies.ActiveCount, all.Count, all.ActiveCount));

            zombie.Active = false;
            Frames(1);
            // An inactive entity still counts in Count but not in ActiveCount: the zombie counter
            // reads 1 and 0, the combined counter 3 and 2.
            Assert.Equal((1, 0, 3, 2), (zombies.Count, zombies.ActiveCount, all.Count, all.ActiveCount));
            zombie.gameObject.SetActive(false);
            Frames(1);
            // Deactivating the object removes it from the counts altogether.
            Assert.Equal((0, 2), (zombies.Count, all.Count));
        }

        [Fact]
        public void FireMovesTheHumanoidByTheTableAndRaisesStateChanged()
        {
            Systems();
            Ground(0f);
            var humanoid = Humanoid<PhysicsEntity_Humanoid>("Humanoid", 0f, 0f);
            var changes = Record(humanoid);
            Frames(1);

            // Landed from Upright has no transition, so no event is raised and the state is
            // unchanged.
            humanoid.Fire(TransitionEvent.Landed);
            Assert.Empty(changes);
            Assert.Equal(S(Intent.Upright), humanoid.State);

            humanoid.Fire(TransitionEvent.Crouched);
            humanoid.Fire(TransitionEvent.Hit);
            // Crouched moves Upright to Crouching; Hit then switches both the intent and the
            // physics setup to Ragdoll.
            Assert.Equal(new[] { (S(Intent.Upright), S(Intent.Crouching)), (S(Intent.Crouching), S(Intent.Ragdoll, PhysicsSetup.Ragdoll)) }, changes);
            // Only the current setup is on, with its colliders and bodies.
            Assert.True(humanoid.Ragdoll.enabled);
            Assert.False(humanoid.Capsule.enabled);
            Assert.False(humanoid.Capsule.BottomCapsuleCollider.enabled);
            Assert.False(humanoid.Capsule.BottomRigidbody.simulated);
            Assert.True(ConsistentStateTransitions.TryGet(S(Intent.Ragdoll, PhysicsSetup.Ragdoll), TransitionEvent.Hit, out _));
            // The table is keyed by the whole state: Hit has an entry from Ragdoll intent with the
            // Ragdoll setup, but none from Upright with that setup.
            Assert.False(ConsistentStateTransitions.TryGet(S(Intent.Upright, PhysicsSetup.Ragdoll), TransitionEvent.Hit, out _));
            // Another name of the capsule setup.
            Assert.Equal(PhysicsSetup.Capsule, PhysicsSetup.CapsuleOnly);
        }
    }
}
