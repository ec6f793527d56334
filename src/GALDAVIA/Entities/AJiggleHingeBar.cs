/*
 * Simulates a bar hanging from a hinge on a parent Rigidbody2D. The bar swings under gravity and
 * under the inertial push of the hinge's own acceleration, with per-step damping and optional
 * bouncing angle limits. Enabled bars register with the JiggleHingeBarHandler singleton, whose
 * consistent-physics update calls UpdateAngle once per step. Subclasses only supply the parent
 * body, the hinge point in that body's local space and the LocalToWorld rotation. Angular
 * velocity, the last angle and the last hinge velocity persist between steps. Disabling clears
 * isInitialized, so the next step reseeds them from the parent's rotation.
 */
using ZALVETIA.Snapshots;
using GALDAVIA.Entities.Humanoid;
using UnityEngine;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Math;
using ZALVETIA.GameSDK.ConsistentPhysics;

namespace GALDAVIA.Entities
{
    public abstract class AJiggleHingeBar : InitializationBehaviour, ISnapshotComponent
    {
        [SerializeField] private float mass = 1.0f; // Mass of the bar
        [SerializeField] private float length = 1.0f; // Length of the bar
        [SerializeField] private float dampingFactor = 1.0f; // Damping factor to simulate air resistance or friction
        /// <summary>
        /// Used twice on a bounce: it scales how far an overshoot is mirrored back inside the
        /// limit, and it scales the reversed angular velocity. The cap below 1 makes each rebound
        /// smaller than the overshoot.
        /// </summary>
        [Range(0f,0.9999f)]
        [SerializeField] private float bounceDampingFactor = 0.8f;

        [Header("Angle Limits")]
        [SerializeField]
        private bool useAngleLimits = false;
        [SerializeField]
        private float lowerAngleLimit = 0.0f;
        [SerializeField]
        private float upperAngleLimit = 90.0f;

        /// <summary>
        /// Exposes the transform's rotation to the snapshot system through the ComponentSnapshot
        /// attribute.
        /// </summary>
        [ComponentSnapshot(false)]
        Quaternion TransformRotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        protected abstract Quaternion LocalToWorld { get; }
        protected abstract Rigidbody2D ParentRigidbody { get; }
        protected abstract Vector2 LocalHingePosition { get; }

        protected override void OnEnableEx()
        {
            base.OnEnableEx();

            SingletonInitializationBehaviour<JiggleHingeBarHandler>.instance.Register(this);
        }

        protected override void OnDisableEx()
        {
            base.OnDisableEx();

            if (SingletonInitializationBehaviour<JiggleHingeBarHandler>.DoesSingletonInstanceExist())
            {
                SingletonInitializationBehaviour<JiggleHingeBarHandler>.instance.Unregister(this);
            }

            // Makes UpdateAngle reseed its state after re-enabling, so a stale angle or hinge
            // velocity from before the disable is not used.
            isInitialized = false;
        }

        private float angularVelocity = 0.0f; // Angular velocity of the rotation
        private Vector2 previousHingeVelocity;
        /// <summary>
        /// Absolute angle of the bar in degrees from the previous step; it starts at the parent's
        /// rotation.
        /// </summary>
        private float previousAngle;
        private bool isInitialized = false;

        public void UpdateAngle()
        {
            if (!isInitialized)
            {
                isInitialized = true;
                previousAngle = ParentRigidbody.rotation;
                angularVelocity = 0.0f;
                previousHingeVelocity = GetHingeVelocity();
            }

            Vector2 hingeVelocity = GetHingeVelocity();
            // Finite-difference hinge acceleration. Right after initialization both velocities are
            // read in the same step, so the first acceleration is zero.
            Vector2 hingeAcceleration = (hingeVelocity - previousHingeVelocity) / PhysicsStepper.DeltaTime;
            previousHingeVelocity = hingeVelocity;
            // Component-wise product of the velocity direction and the acceleration, scaled by
            // mass.
            Vector2 inertialForce = hingeVelocity.normalized  * hingeAcceleration * mass;
            // Moment of inertia of a thin rod about its end, the hinge it swings about: mass 1 and
            // length 1 give 1/3.
            float I = 1.0f / 3 * mass * length * length;
            // The bar points along the negative x axis of LocalToWorld, and r is its centre of
            // mass, half a length from the hinge.
            Vector3 barStretchDir = -(LocalToWorld * new Vector3(1, 0, 0));
            Vector3 r = barStretchDir * length / 2;

            float pulseTorqueOnBar = Vector3.Dot(Vector3.Cross(r, inertialForce), new Vector3(0, 0, 1)) / I;
            // After deriving the equation of motion for a swinging bar, and setting g = thetaAcceleration, and sovling for g
            // we get g = (1/2 * mass * Physics2D.gravity.y * length * Mathf.Cos(theta)) / I
            float radianPreviousAngle = previousAngle * Mathf.Deg2Rad;
            // Mass cancels, leaving 1.5 * g * cos(theta) / length. With gravity.y = -9.81, length
            // 1 and theta 0, this is about -14.7 rad/s².
            float gravityAccelerationOnBar = (0.5f * mass * Physics2D.gravity.y * length * Mathf.Cos(radianPreviousAngle)) / I;

            float totalAcceleration = pulseTorqueOnBar + gravityAccelerationOnBar;
            // Accelerations are in radians but angles are in degrees, like Rigidbody2D.rotation,
            // hence Rad2Deg.
            angularVelocity += totalAcceleration * Mathf.Rad2Deg * PhysicsStepper.DeltaTime;
            // Multiplies velocity every step, so 1 leaves it untouched and 0.98 removes 2% per
            // step; the effect over time therefore depends on the step rate.
            angularVelocity *= dampingFactor;
            // Velocity is updated before the angle uses it (semi-implicit Euler).
            float updatedAngle = previousAngle + angularVelocity * PhysicsStepper.DeltaTime;

            #region Angle Limiter
            if (useAngleLimits)
            {
                float parentRotation = ParentRigidbody.rotation;
                // Works in the parent's frame so the limits follow the parent body as it rotates.
                float localAngle = updatedAngle - parentRotation;
                // Overshoots are mirrored back and scaled: limits 0..90, local angle 100 and
                // bounce 0.8 give 90 - 10 * 0.8 = 82. The loop repeats because a reflection can
                // cross the opposite limit.
                while (localAngle > upperAngleLimit || localAngle < lowerAngleLimit)
                {
                    if (localAngle > upperAngleLimit)
                    {
                        float differenceToUpperLimit = localAngle - upperAngleLimit;
                        localAngle = upperAngleLimit - differenceToUpperLimit * bounceDampingFactor;
                        angularVelocity = -angularVelocity * bounceDampingFactor;
                    }

                    if (localAngle < lowerAngleLimit)
                    {
                        float differenceToLowerLimit = localAngle - lowerAngleLimit;
                        localAngle = lowerAngleLimit - differenceToLowerLimit * bounceDampingFactor;
                        angularVelocity = -angularVelocity * bounceDampingFactor;
                    }
                }

                updatedAngle = localAngle + parentRotation;
            }
            #endregion

            // Stores the limited world angle so the next step integrates from it.
            previousAngle = updatedAngle;

            #region Set Angle
            // Subclass Euler angles, such as a y of 180 for a flipped humanoid, are combined with
            // the simulated z angle.
            Vector3 additionalAngles = GetAdditionalAngles();
            additionalAngles.z += updatedAngle;
            this.TransformRotation = Quaternion.Euler(additionalAngles);
            #endregion
        }

        /// <summary>
        /// World velocity of the hinge point on the parent body, with the point given in that
        /// body's local space.
        /// </summary>
        private Vector2 GetHingeVelocity() => ParentRigidbody.GetRelativePointVelocity(LocalHingePosition);
        protected virtual Vector3 GetAdditionalAngles() => new Vector3();

        void ISnapshotComponent.BeforeSnapshot()
        {

        }
    }
}
