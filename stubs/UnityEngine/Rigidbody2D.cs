// Stand-in for UnityEngine.Rigidbody2D (with RigidbodyType2D and ForceMode2D): a body that keeps its
// values; position and rotation are its transform's; forces change the velocities and Physics2D's
// fixed step moves it (no collisions are solved).
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2,
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }

    public sealed class Rigidbody2D : Component
    {
        // The fixed step is hooked as soon as a body exists.
        static Rigidbody2D() => Physics2D.HookFixedStep();

        [NonSerialized] private Vector2 velocityValue;
        [NonSerialized] private float angularVelocityValue;
        [NonSerialized] private float rotationValue;

        public RigidbodyType2D bodyType { get; set; }

        public bool simulated { get; set; } = true;

        public bool freezeRotation { get; set; }

        public float mass { get; set; } = 1f;

        public float gravityScale { get; set; } = 1f;

        /// <summary>Kept as set; not computed from the colliders.</summary>
        public float inertia { get; set; } = 1f;

        /// <summary>In the body's space (its position and rotation).</summary>
        public Vector2 centerOfMass { get; set; }

        public Vector2 velocity
        {
            get => velocityValue;
            set => velocityValue = value;
        }

        /// <summary>Degrees a second.</summary>
        public float angularVelocity
        {
            get => angularVelocityValue;
            set => angularVelocityValue = value;
        }

        public Vector2 position
        {
            get
            {
                var p = transform.position;
                return new Vector2(p.x, p.y);
            }
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// Degrees about z. It is the transform's angle, but keeps the turns the body made (not
        /// wrapped to 0..360) while the transform has not been turned by other means.
        /// </summary>
        public float rotation
        {
            get
            {
                var z = transform.rotation.eulerAngles.z;
                if (Mathf.Abs(Mathf.DeltaAngle(rotationValue, z)) > 0.01f)
                    rotationValue = z;
                return rotationValue;
            }
            set
            {
                rotationValue = value;
                var euler = transform.rotation.eulerAngles;
                transform.rotation = Quaternion.Euler(euler.x, euler.y, value);
            }
        }

        private Vector2 worldCenterOfMass => GetRelativePoint(centerOfMass);

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic || mass <= 0f)
                return;
            velocityValue += force * ((mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f) / mass);
        }

        /// <summary>The force as AddForce, and its torque about the centre of mass on the angular velocity.</summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(force, mode);
            var r = position - worldCenterOfMass;
            AddTorque(r.x * force.y - r.y * force.x, mode);
        }

        /// <summary>Torque in the engine's units; the angular velocity changes in degrees a second.</summary>
        private void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic || inertia <= 0f)
                return;
            angularVelocityValue += torque / inertia * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f) * Mathf.Rad2Deg;
        }

        /// <summary>A world point in the body's space (its position and rotation, no scale).</summary>
        public Vector2 GetPoint(Vector2 point)
        {
            var d = point - position;
            var (cos, sin) = CosSin(-rotation);
            return new Vector2(d.x * cos - d.y * sin, d.x * sin + d.y * cos);
        }

        /// <summary>A point in the body's space in world space.</summary>
        private Vector2 GetRelativePoint(Vector2 relativePoint)
        {
            var (cos, sin) = CosSin(rotation);
            return position + new Vector2(relativePoint.x * cos - relativePoint.y * sin, relativePoint.x * sin + relativePoint.y * cos);
        }

        /// <summary>The velocity of a world point moving with the body: v + ω × (point − centre of mass).</summary>
        public Vector2 GetPointVelocity(Vector2 point)
        {
            var r = point - worldCenterOfMass;
            var w = angularVelocityValue * Mathf.Deg2Rad;
            return velocityValue + new Vector2(-w * r.y, w * r.x);
        }

        /// <summary>The velocity of a point given in the body's space.</summary>
        public Vector2 GetRelativePointVelocity(Vector2 relativePoint) => GetPointVelocity(GetRelativePoint(relativePoint));

        private static (float cos, float sin) CosSin(float degrees) =>
            (MathF.Cos(degrees * Mathf.Deg2Rad), MathF.Sin(degrees * Mathf.Deg2Rad));

        /// <summary>
        /// One step: a simulated dynamic body gets gravity, then a dynamic or kinematic one moves by its
        /// velocities; a static one stays.
        /// </summary>
        internal void Step(float step)
        {
            if (!simulated || bodyType == RigidbodyType2D.Static)
                return;
            if (bodyType == RigidbodyType2D.Dynamic)
                velocityValue += Physics2D.gravity * (gravityScale * step);
            position += velocityValue * step;
            if (!freezeRotation && angularVelocityValue != 0f)
                rotation += angularVelocityValue * step;
        }
    }
}
