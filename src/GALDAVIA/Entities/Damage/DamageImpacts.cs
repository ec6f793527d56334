using UnityEngine;

namespace GALDAVIA.Entities.Damage
{
    /// <summary>
    /// An impulse on a damage zone: at position, along direction, of the given size.
    /// </summary>
    public struct ImpulseImpact
    {
        public Vector2 position;
        public Vector2 direction;
        public float impulse;
        public ADamageZone.Origin origin;
        public ADamageZone.Type sourceType;

        /// <summary>
        /// The collider that caused it, if a collision did.
        /// </summary>
        public Collider2D collider;
    }

    /// <summary>
    /// Damage on a damage zone at position.
    /// </summary>
    public struct DamageImpact
    {
        public Vector2 position;
        public Vector2 direction;
        public float damage;
        public ADamageZone.Origin origin;
        public ADamageZone.Type sourceType;
    }
}
