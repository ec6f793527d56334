// Stand-in for UnityEngine.Texture: a picture's size.
namespace UnityEngine
{
    public partial class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }
    }
}
