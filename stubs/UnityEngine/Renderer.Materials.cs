// Stand-in for UnityEngine.Renderer's materials: the shared ones as set; material/materials give the
// renderer's own copies, made on first use from the shared ones.
using System;
using System.Linq;

namespace UnityEngine
{
    public partial class Renderer
    {
        public Material[] sharedMaterials { get; set; } = new Material[0];

        [NonSerialized] private Material[] instances;

        public Material[] materials
        {
            get
            {
                if (instances == null)
                {
                    instances = sharedMaterials.Select(m => new Material(m)).ToArray();
                    sharedMaterials = instances;
                }
                return instances;
            }
        }

        public Material material => materials.FirstOrDefault();

        public Material sharedMaterial
        {
            get => sharedMaterials.FirstOrDefault();
            set => sharedMaterials = new[] { value };
        }
    }
}
