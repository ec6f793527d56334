/*
 * Records and restores a 2D joint's collision flag and break thresholds; anchored-joint subclasses
 * build on the joint resolved here.
 */
using UnityEngine;

namespace ZALVETIA.Snapshots
{
    public abstract class AJoint2DSnapshot : ASnapshotComponent
    {
        [SerializeField] protected Joint2D joint2d;

        public override void BeforeSnapshot()
        {
            // A joint assigned in the Inspector is kept; only when none is set does it come from
            // GetComponent.
            if (joint2d == null)
                joint2d = GetComponent<Joint2D>();
        }

        [ComponentSnapshot(false)]
        bool EnableCollision
        {
            get { return joint2d.enableCollision; }
            set { joint2d.enableCollision = value; }
        }
        
        [ComponentSnapshot(false)]
        float BreakForce
        {
            get { return joint2d.breakForce; }
            set { joint2d.breakForce = value; }
        }
        
        [ComponentSnapshot(false)]
        float BreakTorque
        {
            get { return joint2d.breakTorque; }
            set { joint2d.breakTorque = value; }
        }
    }
}
