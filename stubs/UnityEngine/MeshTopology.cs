// Stand-in for UnityEngine.MeshTopology: how a submesh's indices are read (stored as an int by UnitySerializer).
namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0
    }
}
