using System.Collections.Generic;
using ZALVETIA.Snapshots;
using UnityEngine;

namespace GALDAVIA.Entities.Humanoid
{
    /// <summary>
    /// One of a humanoid's bodies (capsule, ragdoll, gibbed). Only the setup of the humanoid's
    /// current state is enabled, with its colliders on and their bodies simulated.
    /// </summary>
    public abstract class APhysicsSetup : ASnapshotComponent
    {
        [SerializeField] protected PhysicsEntity_Humanoid physicsEntity_Humanoid;

        /// <summary>
        /// Capsules stretched between the setup's bodies by UpdateExpandingCapsules.
        /// </summary>
        [SerializeField] private List<ExpandingCapsuleCollider> expandingCapsules = new List<ExpandingCapsuleCollider>();

        /// <summary>
        /// The setup's own colliders, listed by the subclasses in Awake.
        /// </summary>
        protected List<Collider2D> colliders = new List<Collider2D>();

        public abstract PhysicsSetup PhysicsSetup { get; }

        public abstract Vector2 Velocity { get; set; }

        protected virtual void OnEnable()
        {
        }

        /// <summary>
        /// Places the bodies for the simulation's start.
        /// </summary>
        protected virtual void Initialize(PhysicsEntity_Humanoid_StartConfiguration startConfiguration)
        {
        }

        /// <summary>
        /// Runs each consistent step while this is the humanoid's setup.
        /// </summary>
        public virtual void ConsistentUpdate()
        {
        }

        protected void UpdateExpandingCapsules()
        {
            foreach (var expandingCapsule in expandingCapsules)
                expandingCapsule.ConsistentUpdate();
        }

        internal void InitializeSimulation(PhysicsEntity_Humanoid_StartConfiguration startConfiguration)
        {
            Initialize(startConfiguration);
        }

        /// <summary>
        /// Switches the setup, its colliders and their bodies on or off; nothing when it already is,
        /// so what the setup itself switched (e.g. bodies not simulated while teleporting) stays.
        /// </summary>
        internal void SetActive(bool active)
        {
            if (enabled == active)
                return;

            enabled = active;

            foreach (var collider in colliders)
            {
                collider.enabled = active;

                if (collider.attachedRigidbody != null)
                    collider.attachedRigidbody.simulated = active;
            }
        }
    }
}
