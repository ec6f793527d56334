// Stand-in for UnityEngine.Mesh: holds the vertex streams and the submeshes' indices and topologies; nothing is rendered.
using System;

namespace UnityEngine
{
    public partial class Mesh : Object
    {
        private int[][] indices = new int[0][];
        private MeshTopology[] topologies = new MeshTopology[0];

        /// <summary>
        /// Getters return the stored arrays, so edits change the mesh; Unity's return copies.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Vector2[] uv3 { get; set; } = new Vector2[0];
        public Vector2[] uv4 { get; set; } = new Vector2[0];

        public int vertexCount => vertices.Length;

        public Rendering.IndexFormat indexFormat { get; set; }

        /// <summary>Setting the count keeps the existing submeshes that still fit; new ones are empty.</summary>
        public int subMeshCount
        {
            get => indices.Length;
            set
            {
                Array.Resize(ref indices, value);
                Array.Resize(ref topologies, value);
                for (int i = 0; i < value; i++) indices[i] ??= new int[0];
            }
        }

        public int[] GetIndices(int submesh) => (int[])indices[submesh].Clone();

        public MeshTopology GetTopology(int submesh) => topologies[submesh];

        /// <summary>
        /// Indices are stored unchecked, unlike Unity, which rejects ones past vertexCount.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            this.indices[submesh] = (int[])indices.Clone();
            topologies[submesh] = topology;
        }
    }
}
