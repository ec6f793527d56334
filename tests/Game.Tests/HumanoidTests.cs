/*
 * Drives a humanoid built by the shared EntitiesTests helpers through scripted events and fixed
 * physics steps. It asserts on the capsule, ragdoll and gibbed bodies, their joints, velocities
 * and materials, and on the states the humanoid reports through StateChanged. Each test builds its
 * scene, runs Frames so the components start, then runs Steps to advance the simulation. The
 * constructor zeroes gravity so that only the pushes under test move the bodies, and tests that
 * need gravity switch it on themselves. The last tests cover the jiggle hinge bars, level timers,
 * enabling and disabling handlers, the movers, and the bridge link's collider scaling.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CS.BridgeGameSDK;
using Example;
using GALDAVIA.Entities;
using GALDAVIA.Entities.Damage;
using GALDAVIA.Entities.Humanoid;
using UnityEngine;
using Xunit;
using ZALVETIA.GameSDK.ConsistentPhysics;
using static Game.Tests.EntitiesTests;

namespace Game.Tests
{
    /// <summary>
    /// The humanoid's bodies followed through the consistent steps (capsule actions, ragdoll, gibbed, body
    /// parts), the jiggle bars, timers, handler bases and the bridge link collider; levels as in EntitiesTests.
    /// </summary>
    public class HumanoidTests : EngineTest
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the global Physics2D gravity is set back
        /// to zero before every test, including after the falling and jiggle tests that turn it on.
        /// </summary>
        public HumanoidTests()
        {
            Physics2D.gravity = Vector2.zero;
        }

        /// <summary>
        /// Shorthand for an expected state. The setup defaults to Capsule because most asserted
        /// states are the standing body; ragdoll and gibbed states pass their setup explicitly.
        /// </summary>
        private static HumanoidState S(Intent intent, PhysicsSetup setup = PhysicsSetup.Capsule) => new HumanoidState(intent, setup);

        /// <summary>
        /// Subscribes before the action under test and returns the list the handler fills. It
        /// records only the target state of each transition made after this call, never the from
        /// state, so a test sees just the path its own action causes.
        /// </summary>
        private static List<HumanoidState> States(PhysicsEntity_Humanoid humanoid)
        {
            var states = new List<HumanoidState>();
            humanoid.StateChanged += (from, to) => states.Add(to);
            return states;
        }

        /// <summary>Steps until the humanoid's intent is the given one (at most max steps).</summary>
        private static void StepUntil(PhysicsEntity_Humanoid humanoid, Intent intent, int max = 200)
        {
            // The loop stops as soon as the intent matches, so a humanoid already in that intent
            // takes no step. If max steps pass without a match, the assert below fails the test
            // instead of the loop running on.
            for (var i = 0; i < max && humanoid.State.Intent != intent; i++)
                Steps(1);
            Assert.Equal(intent, humanoid.State.Intent);
        }

        /// <summary>
        /// Builds the systems, a ground at height 0 and a humanoid at x on it. One frame lets the
        /// components start and one step lets physics settle before the test acts. With
        /// dynamicGround the ground gets a rigidbody that can be pushed.
        /// </summary>
        private static PhysicsEntity_Humanoid Standing(out Collider2D ground, bool dynamicGround = false, float x = 0f)
        {
            Systems();
            ground = Ground(0f, dynamicGround);
            var humanoid = Humanoid<PhysicsEntity_Humanoid>("Humanoid", x, 0f);
            Frames(1);
            Steps(1);
            return humanoid;
        }

        [Fact]
        public void JumpPushesUpOnceAndForwardForItsDurationAndPushesTheGroundBodyDown()
        {
            // The ground must be dynamic so that the jump's reaction shows up as velocity on the
            // ground's own rigidbody.
            var humanoid = Standing(out var ground, dynamicGround: true);
            var states = States(humanoid);
            var bottom = humanoid.Capsule.BottomRigidbody;

            // The upward push is applied the moment the event fires, before any step, and is
            // mirrored on the ground: +23 on the bottom body and -23 on the ground.
            humanoid.Fire(TransitionEvent.Jumped);
            Assert.Equal(23f, bottom.velocity.y, 3);
            Assert.Equal(-23f, ground.attachedRigidbody.velocity.y, 3);
            // The jump material is set on the bottom collider while jumping and cleared to null
            // once the humanoid falls.
            Assert.Equal("Jump", humanoid.Capsule.BottomCapsuleCollider.sharedMaterial.name);

            StepUntil(humanoid, Intent.Falling);
            // 35 for 0.4 s on a body of mass 1.
            Assert.InRange(bottom.velocity.x, 13.9f, 14.8f);
            // The recorded path is Jumping, then back to Upright, then Falling when the jump ends,
            // with no other states in between.
            Assert.Equal(new[] { S(Intent.Jumping), S(Intent.Upright), S(Intent.Falling) }, states);
            Assert.Null(humanoid.Capsule.BottomCapsuleCollider.sharedMaterial);
        }

        [Fact]
        public void CrouchLowersTheSliderLimitAndRestoresItWhenDone()
        {
            var humanoid = Standing(out _);
            // The slider on the bottom body limits how far the top body sits above it. Its max
            // limit is 1 while standing.
            var slider = humanoid.Capsule.BottomRigidbody.GetComponent<SliderJoint2D>();

            humanoid.Fire(TransitionEvent.Crouched);
            // After ten steps the crouch has pulled the limit to somewhere between 0.45 and 0.99
            // with the motor on. The range accepts any point of the lowering, not one exact value.
            Steps(10);
            Assert.InRange(slider.limits.max, 0.45f, 0.99f);
            Assert.True(slider.useMotor);
            // The crouch ends without another event. Once the humanoid is Upright again, the limit
            // is back to exactly 1.
            StepUntil(humanoid, Intent.Upright);
            Assert.Equal(1f, slider.limits.max);
        }

        [Fact]
        public void ClimbWaitsThenSpringsToTheLedgeAndPushesADynamicLedgeBack()
        {
            var humanoid = Standing(out _);
            // A dynamic ledge at (1, 0.5) becomes the gap agent's collider, with a gap minimum of
            // 1. This gives the climb a target and a body that the climb can push back.
            var ledgeGo = new GameObject("Ledge");
            ledgeGo.transform.position = new Vector3(1f, 0.5f, 0f);
            var ledge = ledgeGo.AddComponent<CapsuleCollider2D>();
            ledgeGo.AddComponent<Rigidbody2D>();
            var gap = humanoid.GetComponent<GapAgent>();
            (gap.GapCollider, gap.GapMinimum) = (ledge, 1f);
            var states = States(humanoid);
            var bottom = humanoid.Capsule.BottomRigidbody;

            humanoid.Fire(TransitionEvent.Climbed);
            // For the first 19 steps the climb only waits, and the bottom body does not move at
            // all.
            Steps(19);
            Assert.Equal(Vector2.zero, bottom.velocity);
            Steps(3);
            // Spring to 0.05 above the gap plus the radius: (1.3 - 0.25) * 190 for one step, and back on the ledge.
            Assert.True(bottom.velocity.y > 3.9f);
            // The reaction to the spring pushes the ledge's own rigidbody downward.
            Assert.True(ledge.attachedRigidbody.velocity.y < 0f);
            StepUntil(humanoid, Intent.Upright);
            // states[0] is the first transition after the event. The climb ends Upright with some
            // forward speed left on the bottom body.
            Assert.Equal(S(Intent.Climbing), states[0]);
            Assert.True(bottom.velocity.x > 0f);
        }

        [Fact]
        public void MeleeHitTurnsTheTargetIntoARagdollPushedByTheBlowAndEndsTheAttack()
        {
            // The target stands 0.6 to the right of the attacker and is flipped, so the two face
            // each other.
            Systems();
            Ground(0f);
            var attacker = Humanoid<PhysicsEntity_Humanoid>("Attacker", 0f, 0f);
            var target = Humanoid<PhysicsEntity_Humanoid>("Target", 0.6f, 0f, flipped: true);
            // The target is inactive while its DamageZone_Humanoid is added and linked, so the
            // zone's Awake runs only on reactivation, when the field is already set.
            target.gameObject.SetActive(false);
            SceneBuilder.Add<DamageZone_Humanoid>(target.gameObject, ("physicsEntity_Humanoid", target));
            target.gameObject.SetActive(true);
            SceneBuilder.SetField(attacker.MeleeAgent, "lookahead", 1f);
            // The hit spawns a noise object from this prefab under the MeleeNoise object, and that
            // object is checked for exactly one child below.
            SceneBuilder.SetField(attacker.Capsule, "meleeNoisePrefab", new GameObject("Noise"));
            var attacked = 0;
            attacker.MeleeAgent.Attacked += () => attacked++;
            Frames(1);
            Steps(1);
            // Subscribed only after setup, so hits holds nothing but the state changes caused by
            // the blow.
            var hits = States(target);

            // Attack switches the attacker to MeleeAttacking and raises Attacked at once. It also
            // registers the attacker in the target's own melee agent.
            attacker.MeleeAgent.Attack(target);
            Assert.Equal((Intent.MeleeAttacking, 1), (attacker.State.Intent, attacked));
            Assert.Contains(attacker, target.MeleeAgent.Attackers);
            // Nothing reaches the target in the first 14 steps. The blow lands within the next 2
            // and switches the target to the Ragdoll intent with the ragdoll setup.
            Steps(14);
            Assert.Empty(hits);
            Steps(2);
            // The blow (2 along the attack, away from the attacker) pushes the ragdoll body nearest to it.
            Assert.Equal(new[] { new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll) }, hits);
            var ragdoll = target.Ragdoll;
            // Only the fastest of the four ragdoll bodies is checked, because the blow goes to the
            // single body nearest the hit point.
            Assert.InRange(new[] { ragdoll.TopRigidbody, ragdoll.TopPelvisRigidbody, ragdoll.BottomPelvisRigidbody, ragdoll.BottomRigidbody }.Max(b => b.velocity.x), 1f, 2f);
            Assert.Single(GameObject.Find("MeleeNoise").transform.Cast<Transform>());

            // When the attack ends, the target has still changed state only once, the attacker's
            // target is cleared, and the target lists no attackers.
            StepUntil(attacker, Intent.Upright);
            Assert.Single(hits);
            Assert.Null(attacker.MeleeAgent.Target);
            Assert.Empty(target.MeleeAgent.Attackers);
        }

        [Fact]
        public void FallingLandsOnTheGroundAndLocksLandingForAWhile()
        {
            Systems();
            Ground(0f);
            // The humanoid starts 1 above the ground. Gravity is switched on only after the
            // start-up frame, so it is already falling on the first step.
            var humanoid = Humanoid<PhysicsEntity_Humanoid>("Humanoid", 0f, 1f);
            Frames(1);
            Physics2D.gravity = new Vector2(0f, -9.81f);
            Steps(1);
            Assert.Equal(Intent.Falling, humanoid.State.Intent);

            StepUntil(humanoid, Intent.Upright);
            (Physics2D.gravity, humanoid.Velocity) = (Vector2.zero, Vector2.zero);
            Assert.True(humanoid.Capsule.IsLandingLocked);
            Steps(20);
            Assert.False(humanoid.Capsule.IsLandingLocked);
        }

        [Fact]
        public void TeleportStopsTheBodiesAndThePortalPlacesThemAtTheDestination()
        {
            var humanoid = Standing(out _);
            humanoid.Velocity = new Vector2(1f, 0f);
            var states = States(humanoid);
            var (bottom, top) = (humanoid.Capsule.BottomRigidbody, humanoid.Capsule.TopRigidbody);

            // Teleport stops both capsule bodies and takes them out of the simulation at once. Two
            // steps later the humanoid is Upright at the destination, with the bodies 1 apart as
            // when standing, at (5, 0.25) and (5, 1.25), and simulated again.
            PhysicsObjectMover_Portal.instance.Teleport(humanoid, new Vector2(5f, 0f));
            Assert.Equal((Vector2.zero, false, false), (bottom.velocity, bottom.simulated, top.simulated));
            Steps(2);
            Assert.Equal(new[] { S(Intent.Teleporting), S(Intent.Upright) }, states);
            Assert.Equal((new Vector2(5f, 0.25f), new Vector2(5f, 1.25f)), (bottom.position, top.position));
            Assert.True(bottom.simulated);
        }

        [Fact]
        public void RagdollTakesOverFromTheCapsuleRestsHuddlesToTheTriangleAndStandsUp()
        {
            var humanoid = Standing(out _);
            var capsule = humanoid.Capsule;
            var ragdoll = humanoid.Ragdoll;
            // All ragdoll sliders and both stored initial limits are set to 1. This gives the
            // huddle's lowered limit and the later restore a known value to be checked against.
            foreach (var slider in ragdoll.GetComponentsInChildren<SliderJoint2D>())
                slider.limits = new JointTranslationLimits2D { max = 1f };
            SceneBuilder.SetField(ragdoll, "initialTopSliderJointLimit", 1f);
            SceneBuilder.SetField(ragdoll, "initialBottomSliderJointLimit", 1f);
            var sensor = capsule.BottomRigidbody.GetComponentInChildren<CollisionSensor>();
            // Two contacts with relative velocities (0, 2) and (0, 4) are passed to the sensor's
            // private OnCollisionEnter2D by reflection. This leaves a pending collision with a
            // mean of (0, 3), which appears below as (0, -3) on the ragdoll's top body.
            var collision = new Collision2D { contacts = new[] { new ContactPoint2D { relativeVelocity = new Vector2(0f, 2f) }, new ContactPoint2D { relativeVelocity = new Vector2(0f, 4f) } } };
            typeof(CollisionSensor).GetMethod("OnCollisionEnter2D", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sensor, new object[] { collision });

            // Too fast forward along the ground: stumbles into the ragdoll.
            humanoid.Velocity = new Vector2(6f, 0f);
            Steps(1);
            Assert.Equal(S(Intent.Ragdoll, PhysicsSetup.Ragdoll), humanoid.State);
            // The ragdoll's top and bottom bodies take over exactly where the capsule's were, and
            // the bottom pelvis sits halfway between them.
            Assert.Equal((capsule.TopRigidbody.position, capsule.BottomRigidbody.position), (ragdoll.TopRigidbody.position, ragdoll.BottomRigidbody.position));
            Assert.Equal((capsule.TopRigidbody.position + capsule.BottomRigidbody.position) / 2, ragdoll.BottomPelvisRigidbody.position);
            // The top takes the pending collision velocity, the pelvis the mean.
            Assert.Equal((new Vector2(0f, -3f), new Vector2(6f, 0f), new Vector2(3f, -1.5f)), (ragdoll.TopRigidbody.velocity, ragdoll.BottomRigidbody.velocity, ragdoll.TopPelvisRigidbody.velocity));
            // The capsule's bottom body leaves the simulation while the ragdoll is in charge. The
            // top pelvis value above is the mean of the top's (0, -3) and the bottom's (6, 0),
            // which is (3, -1.5).
            Assert.False(capsule.BottomRigidbody.simulated);

            // With no velocity left the ragdoll can rest, and it then switches to HuddlingRagdoll.
            humanoid.Velocity = Vector2.zero;
            StepUntil(humanoid, Intent.HuddlingRagdoll);
            var hinge = ragdoll.GetComponentInChildren<HingeJoint2D>();
            var topSlider = ragdoll.TopRigidbody.GetComponent<SliderJoint2D>();
            // Huddling turns the hinge motor on and lowers the top slider limit from 1 to between
            // 0.7 and 0.8 within 12 steps. The ragdoll keeps huddling until the pelvis angle is
            // set by hand below.
            Assert.True(hinge.useMotor);
            Steps(12);
            Assert.InRange(topSlider.limits.max, 0.7f, 0.8f);
            Steps(20);
            Assert.Equal(Intent.HuddlingRagdoll, humanoid.State.Intent);

            // The hinge has folded the pelvis halves to the triangle shape.
            ragdoll.TopPelvisRigidbody.rotation = 80f;
            // One step after the fold, the humanoid is an Upright capsule again. Its bottom body
            // is placed at the ragdoll's triangle center, the top slider is back to 1, the hinge
            // motor is off, and the pelvis halves stay between 65 and 115 degrees apart.
            Steps(1);
            Assert.Equal(S(Intent.Upright), humanoid.State);
            Assert.Equal(ragdoll.TriangleCenter, capsule.BottomRigidbody.position);
            Assert.Equal((1f, false), (topSlider.limits.max, hinge.useMotor));
            Assert.True(RigidbodiesAngle.GetAngle(ragdoll.TopPelvisRigidbody, ragdoll.BottomPelvisRigidbody) is > 65f and < 115f);
        }

        [Fact]
        public void SeveredExpandsWithItsOwnForceAndMaterialAndGibbedFollowsThePelvis()
        {
            var humanoid = Standing(out _);
            // Severing is set to move colliders to the Ignore Raycast layer, which is Unity's
            // built-in layer 2; the assert below checks for that 2.
            SceneBuilder.SetField(humanoid, "reduceCollisionIfSevered", true);
            SceneBuilder.SetField(humanoid, "reducedCollisionLayer", "Ignore Raycast");
            var ragdoll = humanoid.Ragdoll;

            // The severed state starts on the step after BodyPartDestroyed. It brings the ragdoll
            // setup, the Severed material on the top collider, layer 2 on the bottom collider, a
            // top slider motor torque of 25.25, and no longer being attackable.
            humanoid.Fire(TransitionEvent.BodyPartDestroyed);
            Steps(1);
            Assert.Equal(S(Intent.Severed, PhysicsSetup.Ragdoll), humanoid.State);
            Assert.Equal(("Severed", 2), (ragdoll.TopCapsuleCollider.sharedMaterial.name, ragdoll.BottomCapsuleCollider.gameObject.layer));
            Assert.Equal(25.25f, ragdoll.TopRigidbody.GetComponent<SliderJoint2D>().motor.maxMotorTorque);
            Assert.False(humanoid.CanBeAttacked);

            // Moving the pelvis to (2, 1) makes the gibbed object's placement distinguishable from
            // the start position. TorsoGibbed takes effect without a step.
            ragdoll.BottomPelvisRigidbody.position = new Vector2(2f, 1f);
            humanoid.Fire(TransitionEvent.TorsoGibbed);
            Assert.Equal(S(Intent.Gibbed, PhysicsSetup.Gibbed), humanoid.State);
            // The gibbed object is placed at the bottom pelvis, the humanoid's velocity is zeroed
            // and the ragdoll component is disabled.
            Assert.Equal(new Vector3(2f, 1f, 0f), humanoid.Gibbed.transform.position);
            Assert.Equal(Vector2.zero, humanoid.Velocity);
            Assert.False(ragdoll.enabled);
        }

        [Fact]
        public void AHitPicksTheBodyPartByHeightAndThePendingImpulseGoesToTheNearestBody()
        {
            // Three body parts, each bounded above by a local height: Legs up to 0.4, Torso up to
            // 0.8 and Head up to 1.
            var parts = ScriptableObject.CreateInstance<BodyParts>();
            SceneBuilder.SetField(parts, "configs", new List<BodyParts.BodyPartConfig> {
                new BodyParts.BodyPartConfig { name = "Legs", maxLocalHeight = 0.4f }, new BodyParts.BodyPartConfig { name = "Torso", maxLocalHeight = 0.8f }, new BodyParts.BodyPartConfig { name = "Head", maxLocalHeight = 1f } });
            Systems();
            Ground(0f);
            var humanoid = Humanoid<PhysicsEntity_Humanoid>("Humanoid", 0f, 0f, bodyParts: parts);
            Frames(1);
            Steps(1);
            var mapping = humanoid.Ragdoll.GetComponent<BodyPartsMapping_Ragdoll>();

            // World heights 0.3, 0.9, 1.2 and 3 map to Legs, Torso, Head and Head. The highest
            // part also takes any point above its bound.
            Assert.Equal(new[] { "Legs", "Torso", "Head", "Head" }, new[] { 0.3f, 0.9f, 1.2f, 3f }.Select(y => mapping.GetMappedBodyPartConfig(new Vector2(0.1f, y)).name));
            Assert.Same(humanoid.Ragdoll.TopRigidbody, mapping.GetMappedRigidbody(new Vector2(0f, 1.2f)));

            var ragdoll = humanoid.Ragdoll;
            (ragdoll.hasPendingImpulse, ragdoll.pendingImpulseStep, ragdoll.pendingImpulse, ragdoll.pendingImpulsePosition) = (true, PhysicsStepper.Step, new Vector2(5f, 0f), new Vector2(0f, 1.25f));
            humanoid.Fire(TransitionEvent.Hit);
            Assert.Equal((new Vector2(5f, 0f), Vector2.zero), (ragdoll.TopRigidbody.velocity, ragdoll.BottomRigidbody.velocity));
            Assert.False(ragdoll.hasPendingImpulse);
        }

        [Fact]
        public void JiggleBarSwingsDownWithGravityWithinItsLimitsAndArmsAreMirroredWhenFlipped()
        {
            Systems();
            // A kinematic vehicle carries a hinge bar at x 1 limited to ±30 degrees. The bar is
            // inactive while its fields are set, so it starts with them in place.
            var vehicle = new GameObject("Vehicle").AddComponent<Rigidbody2D>();
            vehicle.bodyType = RigidbodyType2D.Kinematic;
            var barGo = new GameObject("Bar");
            barGo.SetActive(false);
            barGo.transform.position = new Vector3(1f, 0f, 0f);
            SceneBuilder.Add<VehicleJiggleHingeBar>(barGo, ("parentRigidbody", vehicle), ("useAngleLimits", true), ("lowerAngleLimit", -30f), ("upperAngleLimit", 30f));
            barGo.SetActive(true);
            // An arm bar is parented to the ragdoll top of a flipped humanoid to check the
            // mirroring: its y rotation ends at 180.
            var humanoid = Humanoid<PhysicsEntity_Humanoid>("Humanoid", 0f, 0f, flipped: true);
            var armGo = new GameObject("Arm");
            armGo.SetActive(false);
            armGo.transform.SetParent(humanoid.Ragdoll.TopRigidbody.transform, false);
            armGo.AddComponent<HumanoidArmsJiggleHingeBar>();
            armGo.SetActive(true);
            // Two frames let both bars start before gravity is switched on, so the bar begins at
            // rest.
            Frames(2);
            Physics2D.gravity = new Vector2(0f, -9.81f);

            var angles = new List<float>();
            // Records the bar's signed z angle after each step. DeltaAngle turns a reading such as
            // 350 into -10, so the readings can be compared directly against the ±30 limits.
            for (var i = 0; i < 40; i++)
            {
                Steps(1);
                angles.Add(Mathf.DeltaAngle(0f, barGo.transform.rotation.eulerAngles.z));
            }
            // From rest the bar turns about its hinge at 3g/(2L) (inertia m·L²/3 about its end), one 0.02 s step.
            Assert.Equal(-1.5f * 9.81f * Mathf.Rad2Deg * 0.02f * 0.02f, angles[0], 3);
            // The first step works out to about -0.337 degrees, from 14.715 × 57.3 × 0.0004. The
            // limits allow 0.01 of slack, and the bar must pass -25 to show that it swings close
            // to its lower limit.
            Assert.All(angles, a => Assert.InRange(a, -30.01f, 30.01f));
            Assert.True(angles.Min() < -25f);

            // Moving the vehicle sideways swings the bar too.
            Physics2D.gravity = Vector2.zero;
            // With gravity off, only the vehicle's sideways motion can turn the bar in the next
            // three steps.
            var before = barGo.transform.rotation.eulerAngles.z;
            vehicle.velocity = new Vector2(3f, 0f);
            Steps(3);
            Assert.NotEqual(before, barGo.transform.rotation.eulerAngles.z);
            Assert.Equal(180f, armGo.transform.rotation.eulerAngles.y, 3);
        }

        [Fact]
        public void TimerTriggersOnceWhenTheSimulationTimePassesItsEnd()
        {
            Systems();
            Frames(1);
            var timer = new LevelTimer { EndTime = 0.09f };
            TimerHandler.instance.Register(timer);

            // The timer has not fired after five steps and fires on the sixth. After that it stays
            // at one trigger however far the time runs past its end.
            Steps(5);
            Assert.Equal(0, timer.Triggers);
            Steps(1);
            Assert.Equal(1, timer.Triggers);
            Steps(5);
            Assert.Equal(1, timer.Triggers);
        }

        [Fact]
        public void HandlersAreSteppedOnlyWhileEnabledAndMoversDriveOnlyTheEntitiesInTheirControl()
        {
            var humanoid = Standing(out _);
            var other = Humanoid<PhysicsEntity_Humanoid>("Other", 3f, 0f);
            Frames(1);
            // This timer is due at once, but the handler is disabled. After a frame to apply that,
            // two steps leave it unfired, and one step after re-enabling fires it.
            var timer = new LevelTimer { EndTime = 0f };
            TimerHandler.instance.Register(timer);
            TimerHandler.instance.enabled = false;
            Frames(1);
            Steps(2);
            Assert.Equal(0, timer.Triggers);
            TimerHandler.instance.enabled = true;
            Frames(1);
            Steps(1);
            Assert.Equal(1, timer.Triggers);

            // Wanting to move, the upright humanoid is handed to the linear mover, which walks it along the ground.
            humanoid.Moving = true;
            // Two steps hand the humanoid to the linear mover, which drives it at (1.5, 0) while
            // the other humanoid at x 3 stays still. Clearing Moving releases the controller
            // within one step.
            Steps(2);
            Assert.True(humanoid.IsInControl(PhysicsObjectMover_LinearHumanoid.instance));
            Assert.Equal(new Vector2(1.5f, 0f), humanoid.Velocity);
            Assert.Equal(Vector2.zero, other.Velocity);
            humanoid.Moving = false;
            Steps(1);
            Assert.Null(humanoid.EntityController);
        }

        [Fact]
        public void LinkColliderSizesFromTheLinkLengthAndIsOffAtZero()
        {
            // The link gets a child capsule collider of size 1 by 1. The child is kept inactive
            // while ScaleLinkCollider receives its fields, then activated.
            var linkGo = new GameObject("Link");
            var link = linkGo.AddComponent<BridgeLink>();
            var colliderGo = new GameObject("Collider");
            colliderGo.SetActive(false);
            colliderGo.transform.SetParent(linkGo.transform, false);
            var capsule = colliderGo.AddComponent<CapsuleCollider2D>();
            capsule.size = new Vector2(1f, 1f);
            SceneBuilder.Add<ScaleLinkCollider>(colliderGo, ("capsuleCollider", capsule), ("bridgeLink", link));
            colliderGo.SetActive(true);
            Frames(3);
            // After start-up, with the link's default length, the capsule is 2 wide.
            Assert.Equal(2f, capsule.size.x, 4);

            // Setting Length resizes the collider at once, with no frame needed. Length 2 gives
            // width 1.5 and length 4 gives 1.25, so the width falls as the length grows. Length 0
            // disables the collider, and a later nonzero length enables it again.
            link.Length = 2f;
            Assert.Equal(1.5f, capsule.size.x, 4);
            link.Length = 0f;
            Assert.False(capsule.enabled);
            link.Length = 4f;
            Assert.Equal((1.25f, true), (capsule.size.x, capsule.enabled));
        }
    }
}
