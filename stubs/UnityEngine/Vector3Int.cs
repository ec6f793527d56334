// Stand-in for UnityEngine.Vector3Int: the 3D integer vector with the members the game's scripts call.
namespace UnityEngine
{
    public partial struct Vector3Int
    {
        public int x;
        public int y;
        public int z;

        public Vector3Int(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
