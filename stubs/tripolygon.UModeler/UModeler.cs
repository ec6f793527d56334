// Stand-in for the mesh modeller's UModeler component: BuildEdMesh counts the rebuilds; no mesh is made.
namespace tripolygon.UModeler
{
    public class UModeler : UnityEngine.MonoBehaviour
    {
        [System.NonSerialized] public int BuildCount;

        public void BuildEdMesh()
        {
            BuildCount++;
        }
    }
}
