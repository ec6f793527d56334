// Stand-in for UnityEngine.JointMotor2D: the speed and maximum torque of a 2D joint's motor.
namespace UnityEngine
{
    public partial struct JointMotor2D
    {
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }
}
