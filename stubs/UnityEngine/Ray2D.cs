// Stand-in for UnityEngine.Ray2D: a 2D ray (origin and direction) with the members the game's scripts call.
namespace UnityEngine
{
    public struct Ray2D
    {
        public Ray2D(Vector2 origin, Vector2 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        // The engine normalizes direction when it is set; nothing that reads it here depends on its length.
        public Vector2 origin { get; set; }
        public Vector2 direction { get; set; }
    }
}
