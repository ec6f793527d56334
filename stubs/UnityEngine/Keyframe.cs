// Stand-in for UnityEngine.Keyframe: one key of an AnimationCurve (time, value, tangents, tangent mode).
namespace UnityEngine
{
    public partial struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public int tangentMode { get; set; }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
            tangentMode = 0;
        }
    }
}
