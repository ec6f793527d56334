// Stand-in for the asset types of UnityEngine (Sprite, animator controllers): plain objects.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }
}
