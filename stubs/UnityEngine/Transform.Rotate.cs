// Stand-in for UnityEngine.Transform.Rotate about an axis (in the transform's own space).
namespace UnityEngine
{
    public partial class Transform
    {
        public void Rotate(Vector3 axis, float angle) => localRotationValue = localRotationValue * Quaternion.AngleAxis(angle, axis);
    }
}
