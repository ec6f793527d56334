using UnityEngine;

namespace GALDAVIA.Entities.Damage
{
    /// <summary>
    /// A part of an entity that takes impulses and damage; subclasses decide what they do to it.
    /// </summary>
    public abstract class ADamageZone : MonoBehaviour
    {
        /// <summary>
        /// What caused an impact.
        /// </summary>
        public enum Origin
        {
            /// <summary>
            /// Applied by code (e.g. a melee hit) rather than by a collision.
            /// </summary>
            Manually,
        }

        /// <summary>
        /// How the source reached the zone.
        /// </summary>
        public enum Type
        {
            Direct,
        }

        public abstract void ApplyImpulse(ImpulseImpact impulseImpact);

        public abstract void ApplyDamage(DamageImpact damageImpact);
    }
}
