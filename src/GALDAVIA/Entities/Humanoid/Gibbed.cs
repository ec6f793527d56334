/*
 * Keeps a gibbed humanoid's physics setup at the ragdoll's bottom pelvis when enabled, and reports
 * zero velocity.
 */
using System;
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK.ConsistentPhysics;
using UnityEngine;

namespace GALDAVIA.Entities.Humanoid
{
    [Serializable]
    public class Gibbed : APhysicsSetup
    {
        [SerializeField] private Ragdoll ragdoll;

        public override PhysicsSetup        PhysicsSetup        => PhysicsSetup.Gibbed;
        /// <summary>
        /// Always reports zero, and assigned values are ignored.
        /// </summary>
        public override Vector2             Velocity            { get => new Vector2(0f, 0f); set {} }

        protected override void OnEnable()
        {
            base.OnEnable();
            ResetGibbed();
        }

        public void ResetGibbed()
        {
            transform.position = ragdoll.BottomPelvisRigidbody.position;
        }
    }
}
