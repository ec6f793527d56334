/*
 * Adds the slider angle, motor and translation limit settings to the anchored joint snapshot,
 * reading them through the joint cast to SliderJoint2D.
 */
using System;
using UnityEngine;

namespace ZALVETIA.Snapshots
{
    [RequireComponent(typeof(SliderJoint2D))]
    public class SliderJoint2DSnapshot : AAnchoredJoint2DSnapshot
    {
        [NonSerialized] protected SliderJoint2D joint;

        public override void BeforeSnapshot()
        {
            // Base first: it resolves the anchored joint that the cast below depends on.
            base.BeforeSnapshot();

            joint = anchoredJ2D as SliderJoint2D;
        }

        [ComponentSnapshot(false)]
        bool AutoConfigureAngle
        {
            get { return joint.autoConfigureAngle; }
            set { joint.autoConfigureAngle = value; }
        }

        [ComponentSnapshot(false)]
        float Angle
        {
            get { return joint.angle; }
            set { joint.angle = value; }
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
                // Keeps useMotor as it was, so Motor and UseMotor can be restored in either order
                // and useMotor still ends at its snapshot value.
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
        JointTranslationLimits2D Limits
        {
            get { return joint.limits; }
            set
            {
                // Same for useLimits: assigning the limits leaves the limits switch as it was.
                var useLimits = joint.useLimits;

                joint.limits = value;

                joint.useLimits = useLimits;
            }
        }
    }
}
