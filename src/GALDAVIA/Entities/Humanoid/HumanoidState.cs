using System;

namespace GALDAVIA.Entities.Humanoid
{
    /// <summary>
    /// What the humanoid is trying to do.
    /// </summary>
    public enum Intent
    {
        None,
        Upright,
        Falling,
        Jumping,
        Crouching,
        Climbing,
        MeleeAttacking,
        Teleporting,
        Interacting,
        RidingPickup,
        Ragdoll,
        HuddlingRagdoll,
        Severed,
        Gibbed,
    }

    /// <summary>
    /// Which body represents the humanoid. CapsuleOnly is another name of Capsule.
    /// </summary>
    public enum PhysicsSetup
    {
        Capsule,
        CapsuleOnly = Capsule,
        Ragdoll,
        Gibbed,
    }

    /// <summary>
    /// Events that move a humanoid from one state to another (see ConsistentStateTransitions).
    /// </summary>
    public enum TransitionEvent
    {
        BecameAirborne,
        Landed,
        RestingAndGrounded,
        TriangleShapeReached,
        Jumped,
        Done,
        Climbed,
        Crouched,
        Hit,
        BodyPartDestroyed,
        TorsoGibbed,
        Stumbled,
        MeleeAttacked,
        Teleported,
        Interacted,
    }

    /// <summary>
    /// Intent and physics setup of a humanoid; equal when both are equal.
    /// </summary>
    [Serializable]
    public struct HumanoidState : IEquatable<HumanoidState>
    {
        [UnityEngine.SerializeField] private Intent intent;
        [UnityEngine.SerializeField] private PhysicsSetup physicsSetup;

        public HumanoidState(Intent intent, PhysicsSetup physicsSetup)
        {
            this.intent = intent;
            this.physicsSetup = physicsSetup;
        }

        public Intent Intent => intent;

        public PhysicsSetup PhysicsSetup => physicsSetup;

        public bool Equals(HumanoidState other) => intent == other.intent && physicsSetup == other.physicsSetup;

        public override bool Equals(object obj) => obj is HumanoidState other && Equals(other);

        public override int GetHashCode() => ((int)intent << 8) | (int)physicsSetup;

        public static bool operator ==(HumanoidState a, HumanoidState b) => a.Equals(b);

        public static bool operator !=(HumanoidState a, HumanoidState b) => !a.Equals(b);

        public override string ToString() => $"{intent} ({physicsSetup})";
    }
}
