// Stand-in for UnityEngine.RenderTexture: a render target's size, the active target and the targets
// made since the last reset (a destroyed one is released).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            Made.Add(this);
        }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// The render textures made, in order.
        /// </summary>
        public static List<RenderTexture> Made { get; } = new List<RenderTexture>();
    }
}
