using System;
using System.Collections.Generic;
using GALDAVIA.Entities.Humanoid;
using UnityEngine;

namespace GALDAVIA.Entities
{
    /// <summary>
    /// Moves humanoids through portals (e.g. ladders): Teleport puts a humanoid into Teleporting,
    /// the capsule hands it over, and before the next 2D physics step it is placed at the
    /// destination and its teleport is done.
    /// </summary>
    public class PhysicsObjectMover_Portal : APhysicsEntitiesHandler<PhysicsObjectMover_Portal, PhysicsEntity_Humanoid>
    {
        private readonly Dictionary<PhysicsEntity_Humanoid, Vector2> destinations = new Dictionary<PhysicsEntity_Humanoid, Vector2>();

        public override int Order => 31;

        public override Action BeforePhysics2D => Move;

        /// <summary>
        /// Sends the humanoid to destination (where its feet will rest), if its state allows a
        /// teleport.
        /// </summary>
        public void Teleport(PhysicsEntity_Humanoid humanoid, Vector2 destination)
        {
            humanoid.Fire(TransitionEvent.Teleported);

            if (humanoid.State.Intent == Intent.Teleporting)
                destinations[humanoid] = destination;
        }

        private void Move()
        {
            foreach (var humanoid in Entities)
            {
                if (!humanoid.IsInControl(this) || !destinations.TryGetValue(humanoid, out Vector2 destination))
                    continue;

                destinations.Remove(humanoid);
                humanoid.Capsule.SetPosition(destination);
                humanoid.Fire(TransitionEvent.Done);
            }
        }
    }
}
