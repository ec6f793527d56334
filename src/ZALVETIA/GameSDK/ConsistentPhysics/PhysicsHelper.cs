using UnityEngine;

namespace ZALVETIA.GameSDK.ConsistentPhysics
{
    /// <summary>
    /// Small helpers for bodies and joints.
    /// </summary>
    public static class PhysicsHelper
    {
        /// <summary>
        /// JointMotor2D is a struct: it is copied, changed and assigned back, which also turns the
        /// motor on.
        /// </summary>
        public static void SetSliderJointMotor(SliderJoint2D sliderJoint, float motorSpeed, float maxMotorForce)
        {
            JointMotor2D motor = sliderJoint.motor;
            motor.motorSpeed = motorSpeed;
            motor.maxMotorTorque = maxMotorForce;
            sliderJoint.motor = motor;
            sliderJoint.useMotor = true;
        }

        /// <summary>
        /// Stops the body: no linear and no angular velocity.
        /// </summary>
        public static void ResetVelocities(this Rigidbody2D rigidbody)
        {
            rigidbody.velocity = Vector2.zero;
            rigidbody.angularVelocity = 0f;
        }
    }
}
