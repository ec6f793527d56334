// Stand-in for UnityEngine.RaycastHit2D: a plain hit record; the default one (no collider) converts to
// false, as the engine's does.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }

        /// <summary>The body the hit collider is attached to.</summary>
        public Rigidbody2D rigidbody => collider == null ? null : collider.attachedRigidbody;

        public Vector2 point { get; set; }

        public Vector2 normal { get; set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }
}
