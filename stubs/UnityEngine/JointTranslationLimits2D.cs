// Stand-in for UnityEngine.JointTranslationLimits2D: the min and max travel of a slider joint.
namespace UnityEngine
{
    public partial struct JointTranslationLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }
}
