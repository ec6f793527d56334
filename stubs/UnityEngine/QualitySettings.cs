// Stand-in for UnityEngine.QualitySettings: one quality level whose settings keep the values set on
// them; the host puts a render pipeline asset on a level with SetRenderPipelineAssetAt.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class QualitySettings
    {
        private static readonly Dictionary<int, RenderPipelineAsset> pipelineAssets = new Dictionary<int, RenderPipelineAsset>();

        public static int antiAliasing { get; set; }

        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;

        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;

        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;

        public static int vSyncCount { get; set; } = 1;

        /// <summary>
        /// Always 0 in this stub, which has a single level, whereas Unity returns the index of the
        /// current quality level.
        /// </summary>
        public static int GetQualityLevel() => 0;

        public static RenderPipelineAsset GetRenderPipelineAssetAt(int index) => pipelineAssets.TryGetValue(index, out var asset) ? asset : null;

        public static void SetRenderPipelineAssetAt(int index, RenderPipelineAsset asset) => pipelineAssets[index] = asset;

        internal static void Reset()
        {
            pipelineAssets.Clear();
            antiAliasing = 0;
            shadows = ShadowQuality.All;
            shadowResolution = ShadowResolution.Medium;
            shadowProjection = ShadowProjection.StableFit;
            vSyncCount = 1;
        }
    }
}
