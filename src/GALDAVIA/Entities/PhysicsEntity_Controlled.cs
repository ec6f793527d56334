/*
 * Physics entity that records which controller drives it; IsInControl is true only while the
 * entity is active and the given controller is that same one.
 */
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK.ConsistentPhysics;
using ZALVETIA.Snapshots;
using UnityEngine;

namespace GALDAVIA.Entities
{
    [SelectionBase]
    public class PhysicsEntity_Controlled : PhysicsEntity_Base, IControlledEntity
    {
        [ComponentSnapshot(true)]
        public IEntityController EntityController { get; set; }

        public bool IsInControl(IEntityController controller)
        {
            return Active && EntityController == controller;
        }
    }
}
