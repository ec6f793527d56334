// Stand-in for UnityEngine.ParticleSystem: only the MinMaxCurve value that UnitySerializer writes and reads.
namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        public partial struct MinMaxCurve
        {
            public float curveMultiplier { get; set; }
            public AnimationCurve curveMax { get; set; }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                curveMultiplier = multiplier;
                curveMax = curve;
            }
        }
    }
}
