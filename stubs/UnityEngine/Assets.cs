// Stand-in for the asset types of UnityEngine (Sprite, animator controllers): plain objects; a sprite
// made by Sprite.Create keeps its texture and rectangle.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class RuntimeAnimatorController : Object
    {
    }
}
