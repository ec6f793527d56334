/*
 * Decides whether a humanoid may move from one state to another when an event arrives, by looking
 * up the current state and the event in a fixed table of allowed transitions. Each table entry
 * holds a source state, a target state and the event that triggers it, and each state pairs an
 * Intent with a PhysicsSetup. TryGet scans the table in order and returns the first entry whose
 * source and event both match, so any pair missing from the table is refused. The table is a
 * public static list that every caller shares and that each lookup reads.
 */
using System.Collections.Generic;

namespace GALDAVIA.Entities.Humanoid
{
    /// <summary>
    /// Keeps no state of its own apart from the transition table below, so every lookup works
    /// against that one shared list.
    /// </summary>
    public static class ConsistentStateTransitions
    {
        /// <summary>
        /// Returns true with the matching entry when the table allows the event from this state,
        /// and false otherwise. For example, Upright with Capsule plus Jumped finds the entry whose
        /// target is Jumping with Capsule. Falling with Capsule plus Done finds nothing, because
        /// Falling leaves only on Landed, Hit, BodyPartDestroyed or Stumbled. Every Capsule entry
        /// listed for Hit leads to Ragdoll with the Ragdoll setup.
        /// </summary>
        public static bool TryGet(HumanoidState state, TransitionEvent transitionEvent, out ConsistentStateTransition consistentStateTransition)
        {
            // FindIndex walks the list from the start, so each lookup takes time linear in the
            // table size. If two entries ever shared a source and an event, the earlier one would
            // always win. In the current table, each source and event pair appears at most once.
            int index = consistentStateTransitions.FindIndex((ConsistentStateTransition t) =>
            {
                // The source state and the event must both compare equal. The state comparison
                // uses HumanoidState's == operator, so whether the physics setup takes part in the
                // match depends on that operator.
                return t.source == state && t.transitionEvent == transitionEvent;
            });
            // FindIndex reports no match as -1, and it does the same for an empty list.
            if (index == -1)
            {
                // The out parameter must be assigned on every path, and it holds only the type's
                // default here. Callers should read it only when the method returns true.
                consistentStateTransition = default;
                // False means the event is not allowed from this state. For instance,
                // TriangleShapeReached is listed only for HuddlingRagdoll, so it is refused from
                // Ragdoll.
                return false;
            }
            // The index is in range because FindIndex returned it from this same list.
            consistentStateTransition = consistentStateTransitions[index];
            // The caller gets the whole entry and must read the target state from it, because the
            // same event can lead to different targets. For example, BecameAirborne gives Falling
            // from Upright but Ragdoll from HuddlingRagdoll.
            return true;
        }

        /// <summary>
        /// The static initializer fills this list before TryGet can read it, and because the list
        /// is public and mutable, any change affects every caller. Capsule pairs with the
        /// upright-style intents; Ragdoll pairs with Ragdoll, HuddlingRagdoll and Severed; Gibbed
        /// pairs only with Gibbed. Done returns Jumping, Climbing, Crouching, MeleeAttacking,
        /// Teleporting and Interacting to Upright. Some entries map a state to itself, such as
        /// Severed on Hit, so the event is accepted without a change of state. Gibbed has no entry
        /// leading elsewhere, and RidingPickup appears only as a source.
        /// </summary>
        public static List<ConsistentStateTransition> consistentStateTransitions = new List<ConsistentStateTransition>()
        {
            new ConsistentStateTransition(
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Falling, PhysicsSetup.Capsule),
                TransitionEvent.BecameAirborne
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Falling, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                TransitionEvent.Landed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                new HumanoidState(Intent.HuddlingRagdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.RestingAndGrounded
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.HuddlingRagdoll, PhysicsSetup.Ragdoll),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.BecameAirborne
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.HuddlingRagdoll, PhysicsSetup.Ragdoll),
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                TransitionEvent.TriangleShapeReached
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Jumping, PhysicsSetup.Capsule),
                TransitionEvent.Jumped
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Jumping, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                TransitionEvent.Done
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Climbing, PhysicsSetup.Capsule),
                TransitionEvent.Climbed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Climbing, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                TransitionEvent.Done
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Crouching, PhysicsSetup.Capsule),
                TransitionEvent.Crouched
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Crouching, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                TransitionEvent.Done
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Crouching, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Falling, PhysicsSetup.Capsule),
                TransitionEvent.BecameAirborne
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Falling, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Hit
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Falling, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                TransitionEvent.BodyPartDestroyed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Crouching, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Hit
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Crouching, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                TransitionEvent.BodyPartDestroyed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Jumping, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Hit
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Jumping, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                TransitionEvent.BodyPartDestroyed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Climbing, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Hit
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Climbing, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                TransitionEvent.BodyPartDestroyed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Hit
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                TransitionEvent.BodyPartDestroyed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Hit
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                TransitionEvent.BodyPartDestroyed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.HuddlingRagdoll, PhysicsSetup.Ragdoll),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Hit
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.HuddlingRagdoll, PhysicsSetup.Ragdoll),
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                TransitionEvent.BodyPartDestroyed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                TransitionEvent.Hit
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                TransitionEvent.BodyPartDestroyed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                new HumanoidState(Intent.Gibbed, PhysicsSetup.Gibbed),
                TransitionEvent.TorsoGibbed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Stumbled
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Falling, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Stumbled
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Jumping, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Stumbled
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Climbing, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Stumbled
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Crouching, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Stumbled
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Gibbed, PhysicsSetup.Gibbed),
                new HumanoidState(Intent.Gibbed, PhysicsSetup.Gibbed),
                TransitionEvent.BodyPartDestroyed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Gibbed, PhysicsSetup.Gibbed),
                new HumanoidState(Intent.Gibbed, PhysicsSetup.Gibbed),
                TransitionEvent.Hit
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                new HumanoidState(Intent.MeleeAttacking, PhysicsSetup.Capsule),
                TransitionEvent.MeleeAttacked
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.MeleeAttacking, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                TransitionEvent.Done
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.MeleeAttacking, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Hit
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.MeleeAttacking, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                TransitionEvent.BodyPartDestroyed
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.MeleeAttacking, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Falling, PhysicsSetup.Capsule),
                TransitionEvent.BecameAirborne
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Teleporting, PhysicsSetup.Capsule),
                TransitionEvent.Teleported
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Teleporting, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                TransitionEvent.Done
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Interacting, PhysicsSetup.Capsule),
                TransitionEvent.Interacted
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.Interacting, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Upright, PhysicsSetup.Capsule),
                TransitionEvent.Done
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.RidingPickup, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Ragdoll, PhysicsSetup.Ragdoll),
                TransitionEvent.Hit
            ),
            new ConsistentStateTransition(
                new HumanoidState(Intent.RidingPickup, PhysicsSetup.Capsule),
                new HumanoidState(Intent.Severed, PhysicsSetup.Ragdoll),
                TransitionEvent.BodyPartDestroyed
            )
        };
    }
}
