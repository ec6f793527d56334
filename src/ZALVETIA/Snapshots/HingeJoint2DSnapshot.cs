/*
 * Adds the hinge motor and angle limit settings to the anchored joint snapshot, reading them
 * through the joint cast to HingeJoint2D.
 */
using System;
using UnityEngine;

namespace ZALVETIA.Snapshots
{
    [RequireComponent(typeof(HingeJoint2D))]
    public class HingeJoint2DSnapshot : AAnchoredJoint2DSnapshot
    {
        [NonSerialized] protected HingeJoint2D joint;

        public override void BeforeSnapshot()
        {
            // Base first, so anchoredJ2D is set before this cast.
            base.BeforeSnapshot();

            joint = anchoredJ2D as HingeJoint2D;
        }

        [ComponentSnapshot(false)]
        bool UseMotor
        {
            get { return joint.useMotor; }
            set { joint.useMotor = value; }
        }

        [ComponentSnapshot(false)]
        JointMotor2D Motor
        {
            get { return joint.motor; }
            set
            {
                // useMotor is saved and put back, so assigning the motor never changes whether the
                // motor is on; in whichever order UseMotor and Motor are restored, useMotor ends
                // at its snapshot value.
                var useMotor = joint.useMotor;

                joint.motor = value;

                joint.useMotor = useMotor;
            }
        }

        [ComponentSnapshot(false)]
        bool UseLimits
        {
            get { return joint.useLimits; }
            set { joint.useLimits = value; }
        }

        [ComponentSnapshot(false)]
        JointAngleLimits2D Limits
        {
            get { return joint.limits; }
            set
            {
                // Same pattern as Motor, leaving useLimits unchanged.
                var useLimits = joint.useLimits;

                joint.limits = value;

                joint.useLimits = useLimits;
            }
        }
    }
}
