// Stand-in for UnityEngine.Vector2Int: the 2D integer vector with the members the game's scripts call.
namespace UnityEngine
{
    public partial struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
