/*
 * Tests for the snapshot system. ComponentSnapshotSystem.CreateSnapshot records every snapshot
 * component, and the marked members of ASnapshotComponent subclasses, under a step number.
 * RestoreSnapshot writes them back, and ComponentSnapshots does the same for a single component.
 * The store is static, so the constructor clears it before each test. The last test loads a saved
 * scene and checks that the checker logs one error for each non-static body without
 * Rigidbody2DSnapshot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZALVETIA.Serializer;
using ZALVETIA.Snapshots;

namespace Game.Tests
{
    /// <summary>A component with its own snapshot members: a list by value, an object by reference, and the complex hooks.</summary>
    public class Inventory : ASnapshotComponent, IComplexComponentSnapshot
    {
        /// <summary>
        /// Recorded by value: after a restore the list is equal to the recorded one but is a
        /// different instance (asserted at 63).
        /// </summary>
        [ComponentSnapshot] public List<int> items = new List<int> { 1, 2 };
        /// <summary>
        /// The true argument records by reference: a restore puts back the very object that was
        /// recorded (asserted at 64).
        /// </summary>
        [ComponentSnapshot(true)] public object owner = new object();
        public List<int> steps = new List<int>();
        /// <summary>
        /// Each hook appends its step, and AfterRestoreSnapshot appends the negated step. Creating
        /// and then restoring step 4 therefore leaves steps as {4, -4}.
        /// </summary>
        public Action<int> BeforeCreateSnapshot => step => steps.Add(step);
        public Action<int> AfterRestoreSnapshot => step => steps.Add(-step);
    }

    /// <summary>A plain component with a snapshot member and no BeforeSnapshot.</summary>
    public class Tally : MonoBehaviour
    {
        [ComponentSnapshot] public int count;
    }

    public class SnapshotTests : EngineTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every fact and no step
        /// recorded by an earlier test can be restored here.
        /// </summary>
        public SnapshotTests() => ComponentSnapshotSystem.ClearSnapshots();

        [Fact]
        public void RestoreSnapshotBringsBackBodiesCollidersJointsAndOwnMembersByValueAndByReference()
        {
            var body = new GameObject("Body");
            // The test then reads Rigidbody2D and CapsuleCollider2D through GetComponent, so
            // adding the snapshot components is all it takes to get the physics components.
            body.AddComponent<Rigidbody2DSnapshot>();
            body.AddComponent<CapsuleCollider2DSnapshot>();
            var rb = body.GetComponent<Rigidbody2D>();
            var capsule = body.GetComponent<CapsuleCollider2D>();
            var material = new PhysicsMaterial2D();
            (rb.velocity, rb.position, capsule.sharedMaterial, capsule.direction) = (new Vector2(1, 2), new Vector2(3, 4), material, CapsuleDirection2D.Horizontal);
            var hinge = new GameObject("Hinge").AddComponent<HingeJoint2DSnapshot>().GetComponent<HingeJoint2D>();
            (hinge.breakForce, hinge.anchor, hinge.useMotor) = (50f, new Vector2(1, 0), false);
            var slider = new GameObject("Slider").AddComponent<SliderJoint2DSnapshot>().GetComponent<SliderJoint2D>();
            slider.limits = new JointTranslationLimits2D { min = -1, max = 1 };
            slider.useLimits = false;
            var inventory = new GameObject("Inventory").AddComponent<Inventory>();
            var items = inventory.items;
            var owner = inventory.owner;

            // Step 4 captures the bodies, joints and Inventory as set above. Every change below
            // must be undone by the restore.
            ComponentSnapshotSystem.CreateSnapshot(4);
            (rb.velocity, rb.position, capsule.sharedMaterial, capsule.direction) = (Vector2.zero, Vector2.zero, null, CapsuleDirection2D.Vertical);
            (hinge.breakForce, hinge.anchor, hinge.motor) = (1f, Vector2.zero, new JointMotor2D { motorSpeed = 9 });
            slider.limits = new JointTranslationLimits2D { min = -5, max = 5 };
            inventory.items.Add(3);
            inventory.owner = new object();
            // Restore is asserted field by field. The material must be the same instance, and the
            // hinge's motor speed returns to 0 even though the motor was only set after the
            // snapshot.
            ComponentSnapshotSystem.RestoreSnapshot(4, true);

            Assert.Equal((new Vector2(1, 2), new Vector2(3, 4), CapsuleDirection2D.Horizontal), (rb.velocity, rb.position, capsule.direction));
            Assert.Same(material, capsule.sharedMaterial);
            Assert.Equal((50f, new Vector2(1, 0), 0f, false), (hinge.breakForce, hinge.anchor, hinge.motor.motorSpeed, hinge.useMotor));
            Assert.Equal((1f, false), (slider.limits.max, slider.useLimits));
            Assert.Equal(new List<int> { 1, 2 }, inventory.items);
            Assert.NotSame(items, inventory.items);
            Assert.Same(owner, inventory.owner);
            Assert.Equal(new List<int> { 4, -4 }, inventory.steps);

            // A component without BeforeSnapshot is recorded and restored by its own call.
            var counter = new GameObject("Tally").AddComponent<Tally>();
            counter.count = 7;
            // Tally is a plain MonoBehaviour, so it is recorded through the per-component call
            // rather than the system-wide one.
            ComponentSnapshots.CreateComponentSnapshot(counter, 4);
            counter.count = 0;
            ComponentSnapshots.RestoreComponentSnapshot(counter, 4);
            Assert.Equal(7, counter.count);
        }

        [Fact]
        public void RecordingAStepDropsLaterStepsAndClearSnapshotsForgetsAll()
        {
            var inventory = new GameObject("Inventory").AddComponent<Inventory>();
            // Records steps 1 to 3, each holding a fresh list containing only its own number.
            for (var step = 1; step <= 3; step++)
            {
                inventory.items = new List<int> { step };
                ComponentSnapshotSystem.CreateSnapshot(step);
            }
            // Recording step 2 again drops step 3 and records 2 with the current list [3].
            // CreatedSnapshots is then {1, 2}.
            ComponentSnapshotSystem.CreateSnapshot(2);
            inventory.items = new List<int>();

            // Step 3 no longer exists, so this restore changes nothing and the list stays empty.
            ComponentSnapshotSystem.RestoreSnapshot(3, true);
            Assert.Empty(inventory.items);
            Assert.Equal(new List<int> { 1, 2 }, ComponentSnapshotSystem.CreatedSnapshots);
            ComponentSnapshotSystem.RestoreSnapshot(1, true);
            Assert.Equal(new List<int> { 1 }, inventory.items);
            // The restore hook last received step 1, so the last entry is -1.
            Assert.Equal(-1, inventory.steps[^1]);

            ComponentSnapshotSystem.ClearSnapshots();
            inventory.items = new List<int>();
            // Nothing is recorded after the clear, so even step 1 restores nothing.
            ComponentSnapshotSystem.RestoreSnapshot(1, false);
            Assert.Empty(inventory.items);
            Assert.Empty(ComponentSnapshotSystem.CreatedSnapshots);
        }

        [Fact]
        public void CheckerLogsADeserializedBodyWithoutSnapshotComponent()
        {
            // Ball is a dynamic body with no snapshot component, Rock is static and Wheel carries
            // the snapshot component, so only Ball should cause an error.
            TestLevel.Prefab("Ball", typeof(Rigidbody2D));
            TestLevel.Prefab("Rock", typeof(Rigidbody2D)).GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            TestLevel.Prefab("Wheel", typeof(Rigidbody2DSnapshot));
            var data = new SceneData();
            foreach (var name in new[] { "Ball", "Rock", "Wheel" })
                data.sceneDataPrefabs.Add(TestLevel.Place(name, name, Vector3.zero));
            TestLevel.Save("bodies", data);
            // The deserializer's static event may still hold checkers of scenes built by earlier tests.
            typeof(SceneDeserializer).GetField("SceneDeserialized", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            Make<DeserializedRigidbodiesSnapshotComponentChecker>("Checker");
            var deserializer = Make<SceneDeserializer>("Level", null, ("_sceneLoader", TestLevel.Loader(true)));
            var errors = new List<string>();
            // Only error-level messages are collected, so warnings and info logs do not affect the
            // assertion.
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
            Application.logMessageReceived += log;
            // One frame lets the checker and deserializer start before the load begins.
            Frames(1);

            deserializer.LoadScene("bodies");
            // Ten frames give the load time to finish, after which DeSerialized is asserted.
            Frames(10);
            // Unsubscribed before the asserts so logs from later tests cannot reach this list.
            Application.logMessageReceived -= log;

            Assert.True(SceneDeserializer.DeSerialized);
            Assert.Equal(new[] { "Non static rigidbody found without Rigidbody2DSnapshot component on it!" }, errors);
        }
    }
}
