// Stand-in for UnityEngine.PhysicsMaterial2D: an asset the colliders refer to; the game's files use it
// as a type only.
namespace UnityEngine
{
    public sealed class PhysicsMaterial2D : Object
    {
    }
}
