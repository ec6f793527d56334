// Stand-in for UnityEngine.JointMotor2D, JointAngleLimits2D and JointTranslationLimits2D: plain values
// the 2D joints keep.
namespace UnityEngine
{
    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }

        public float maxMotorTorque { get; set; }
    }

    /// <summary>Degrees.</summary>
    public struct JointAngleLimits2D
    {
        public float min { get; set; }

        public float max { get; set; }
    }

    public struct JointTranslationLimits2D
    {
        public float min { get; set; }

        public float max { get; set; }
    }
}
