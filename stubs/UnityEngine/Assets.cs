// Stand-in for the asset types of UnityEngine (TextAsset, Sprite, textures, animator controllers): plain objects; a TextAsset holds the text it was made with.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }
}
