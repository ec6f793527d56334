// Stand-in for the 3D physics components UnityEngine.Rigidbody and Joint: plain components, nothing simulated.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
    }

    public class Joint : Component
    {
    }
}
