// Stand-in for UnityEngine.LayerMask.NameToLayer: the engine's built-in layer names; any other name is
// -1, as an unknown one is in the engine.
namespace UnityEngine
{
    public partial struct LayerMask
    {
        private static readonly string[] builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public static int NameToLayer(string layerName) => layerName == null ? -1 : System.Array.IndexOf(builtInLayers, layerName);
    }
}
