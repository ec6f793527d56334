// Stand-in for UnityEngine's shadow setting enums (ShadowQuality, ShadowResolution, ShadowProjection).
namespace UnityEngine
{
    public enum ShadowQuality
    {
        Disable,
        HardOnly,
        All
    }

    public enum ShadowResolution
    {
        Low,
        Medium,
        High,
        VeryHigh
    }

    public enum ShadowProjection
    {
        CloseFit,
        StableFit
    }
}
