using GALDAVIA.Entities.Humanoid;
using UnityEngine;
using ZALVETIA.GameSDK.ConsistentPhysics;

namespace GALDAVIA.Entities.Damage
{
    /// <summary>
    /// A humanoid's damage zone: an impulse is handed to its ragdoll, which adds it when the hit
    /// turns the humanoid into a ragdoll in this step; damage tells the humanoid it was hit.
    /// </summary>
    public class DamageZone_Humanoid : ADamageZone
    {
        [SerializeField] private PhysicsEntity_Humanoid physicsEntity_Humanoid;

        public override void ApplyImpulse(ImpulseImpact impulseImpact)
        {
            var ragdoll = physicsEntity_Humanoid.Ragdoll;
            var capsule = physicsEntity_Humanoid.Capsule;
            // The ragdoll takes over with the capsule's velocities of this step, then the impulse.
            ragdoll.pendingImpulseTopVelocity = capsule.TopRigidbody.velocity;
            ragdoll.pendingImpulseBottomVelocity = capsule.BottomRigidbody.velocity;
            ragdoll.pendingImpulse = impulseImpact.direction * impulseImpact.impulse;
            ragdoll.pendingImpulsePosition = impulseImpact.position;
            ragdoll.pendingImpulseStep = PhysicsStepper.Step;
            ragdoll.hasPendingImpulse = true;
        }

        public override void ApplyDamage(DamageImpact damageImpact)
        {
            physicsEntity_Humanoid.Fire(TransitionEvent.Hit);
        }
    }
}
