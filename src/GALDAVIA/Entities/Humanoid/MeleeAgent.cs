using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALDAVIA.Entities.Humanoid
{
    /// <summary>
    /// A humanoid's melee attack: its target, timing, reach and damage. The capsule runs the
    /// attack while the humanoid's intent is MeleeAttacking.
    /// </summary>
    public class MeleeAgent : MonoBehaviour
    {
        [SerializeField] private PhysicsEntity_Humanoid humanoid;

        [Tooltip("seconds from the attack's start to the hit")]
        [SerializeField] private float durationUntilDamage = 0.3f;
        [Tooltip("seconds the attack lasts")]
        [SerializeField] private float duration = 0.6f;
        [Tooltip("reach beyond the body's radius")]
        [SerializeField] private float lookahead = 0.3f;
        [SerializeField] private float damage = 1f;

        private readonly List<PhysicsEntity_Humanoid> attackers = new List<PhysicsEntity_Humanoid>();

        /// <summary>
        /// Raised when an attack of this agent starts.
        /// </summary>
        public event Action Attacked;

        public PhysicsEntity_Humanoid Target { get; private set; }

        /// <summary>
        /// Seconds since the current attack started.
        /// </summary>
        public float CurrentDuration { get; set; }

        public bool HasAppliedDamage { get; set; }

        /// <summary>
        /// Humanoids attacking this agent's humanoid right now.
        /// </summary>
        public ICollection<PhysicsEntity_Humanoid> Attackers => attackers;

        public float DurationUntilDamage => durationUntilDamage;
        public float Duration => duration;
        public float Lookahead => lookahead;
        public float Damage => damage;

        /// <summary>
        /// The target's body that is hit: its upright capsule.
        /// </summary>
        public Collider2D TargetCollider => Target == null ? null : Target.Capsule.BottomCapsuleCollider;

        /// <summary>
        /// The point of the target's body nearest to this humanoid's melee origin.
        /// </summary>
        public Vector2 ClosestPoint => TargetCollider.ClosestPoint(humanoid.Capsule.MeleeOrigin);

        /// <summary>
        /// Starts an attack on target, if the humanoid's state allows one.
        /// </summary>
        public void Attack(PhysicsEntity_Humanoid target)
        {
            Target = target;
            humanoid.Fire(TransitionEvent.MeleeAttacked);

            if (humanoid.State.Intent != Intent.MeleeAttacking)
            {
                Target = null;
                return;
            }

            Attacked?.Invoke();
        }

        public void EndAttack()
        {
            Target = null;
        }
    }
}
