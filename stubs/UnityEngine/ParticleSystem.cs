// Stand-in for UnityEngine.ParticleSystem: only the MinMaxCurve value (a curve or a constant) that UnitySerializer writes and reads.
namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        public partial struct MinMaxCurve
        {
            public float curveMultiplier { get; set; }
            public AnimationCurve curveMax { get; set; }
            public float constant { get; set; }

            /// <summary>A constant: no curve, the multiplier 0.</summary>
            public MinMaxCurve(float constant)
            {
                curveMultiplier = 0;
                curveMax = null;
                this.constant = constant;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                curveMultiplier = multiplier;
                curveMax = curve;
            }
        }
    }
}
