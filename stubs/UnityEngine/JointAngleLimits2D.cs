// Stand-in for UnityEngine.JointAngleLimits2D: the min and max angle of a hinge joint.
namespace UnityEngine
{
    public partial struct JointAngleLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }
}
