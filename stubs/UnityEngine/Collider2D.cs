// Stand-in for UnityEngine.Collider2D, CapsuleCollider2D and CircleCollider2D (with
// CapsuleDirection2D): the values set on them and their shape for ClosestPoint; no contacts.
using System;

namespace UnityEngine
{
    public enum CapsuleDirection2D
    {
        Vertical = 0,
        Horizontal = 1,
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        public PhysicsMaterial2D sharedMaterial { get; set; }

        public bool usedByEffector { get; set; }

        public bool usedByComposite { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest parent holding one.</summary>
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>(true);

        /// <summary>
        /// The point of the shape nearest to the given one; the point itself when it lies inside.
        /// </summary>
        public Vector2 ClosestPoint(Vector2 position)
        {
            var (a, b, radius) = Shape();
            var ab = b - a;
            var t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(position - a, ab) / ab.sqrMagnitude) : 0f;
            var nearest = a + ab * t;
            var d = position - nearest;
            var distance = d.magnitude;
            return distance <= radius ? position : nearest + d * (radius / distance);
        }

        /// <summary>
        /// The shape in world space as a segment a–b swollen by a radius (a point for the base type).
        /// </summary>
        internal virtual (Vector2 a, Vector2 b, float radius) Shape()
        {
            var center = World(offset);
            return (center, center, 0f);
        }

        internal Vector2 World(Vector2 local)
        {
            var p = transform.TransformPoint(new Vector3(local.x, local.y, 0f));
            return new Vector2(p.x, p.y);
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override (Vector2 a, Vector2 b, float radius) Shape()
        {
            var scale = transform.lossyScale;
            var center = World(offset);
            return (center, center, radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y)));
        }
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);

        public CapsuleDirection2D direction { get; set; }

        /// <summary>The size scaled; the round ends have the width across the direction.</summary>
        internal override (Vector2 a, Vector2 b, float radius) Shape()
        {
            var scale = transform.lossyScale;
            var along = direction == CapsuleDirection2D.Vertical ? Math.Abs(size.y * scale.y) : Math.Abs(size.x * scale.x);
            var across = direction == CapsuleDirection2D.Vertical ? Math.Abs(size.x * scale.x) : Math.Abs(size.y * scale.y);
            var axis = direction == CapsuleDirection2D.Vertical ? transform.up : transform.right;
            var half = new Vector2(axis.x, axis.y) * (Math.Max(0f, along - across) / 2f);
            var center = World(offset);
            return (center - half, center + half, across / 2f);
        }
    }
}
