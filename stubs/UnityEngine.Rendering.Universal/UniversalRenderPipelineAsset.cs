// Stand-in for the URP's UniversalRenderPipelineAsset: keeps its MSAA sample count.
namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        public int msaaSampleCount { get; set; } = 1;
    }
}
