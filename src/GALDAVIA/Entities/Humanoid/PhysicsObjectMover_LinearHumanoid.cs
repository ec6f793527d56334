using System;
using UnityEngine;

namespace GALDAVIA.Entities.Humanoid
{
    /// <summary>
    /// Walks the humanoids handed to it (by the capsule, when they want to move) at a constant
    /// speed along the ground in their look direction, before each 2D physics step; gives a
    /// humanoid back once it stops wanting to move or is neither upright nor crouching.
    /// </summary>
    public class PhysicsObjectMover_LinearHumanoid : APhysicsEntitiesHandler<PhysicsObjectMover_LinearHumanoid, PhysicsEntity_Humanoid>
    {
        [SerializeField] private float speed = 1.5f;

        public override int Order => 30;

        public override Action BeforePhysics2D => Move;

        private void Move()
        {
            foreach (var humanoid in Entities)
            {
                if (!humanoid.IsInControl(this))
                    continue;

                Intent intent = humanoid.State.Intent;

                if (!humanoid.Moving || (intent != Intent.Upright && intent != Intent.Crouching))
                {
                    humanoid.EntityController = null;
                    continue;
                }

                // Along the slope when grounded, otherwise horizontally.
                Vector2 direction = (humanoid.Grounded ? humanoid.GroundTangent : new Vector2(1f, 0f)) * (int)humanoid.LookDirection;
                humanoid.Velocity = GetGroundVelocity(humanoid.GroundHit) + direction * speed;
            }
        }

        /// <summary>
        /// The velocity relative to the ground body under the feet (unchanged without one).
        /// </summary>
        public static Vector2 GetRelativeVelocity(Vector2 velocity, RaycastHit2D groundHit)
        {
            return velocity - GetGroundVelocity(groundHit);
        }

        private static Vector2 GetGroundVelocity(RaycastHit2D groundHit)
        {
            return groundHit.rigidbody == null ? Vector2.zero : groundHit.rigidbody.GetPointVelocity(groundHit.point);
        }
    }
}
