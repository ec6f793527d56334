// Stand-in for UnityEngine.Rendering.RenderPipelineAsset: the base of a quality level's pipeline asset.
namespace UnityEngine.Rendering
{
    public abstract class RenderPipelineAsset : ScriptableObject
    {
    }
}
