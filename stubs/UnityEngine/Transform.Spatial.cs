// Stand-in for UnityEngine.Transform (continued): local position, rotation and scale, and the world
// values derived from them through the parents.
namespace UnityEngine
{
    public partial class Transform
    {
        private Vector3 localPositionValue;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = value;
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        public Vector3 position
        {
            get => parent == null ? localPositionValue : parent.TransformPoint(localPositionValue);
            set => localPositionValue = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotationValue : parent.rotation * localRotationValue;
            set => localRotationValue = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotationValue.eulerAngles;
            set => localRotationValue = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parent == null ? localScaleValue : Vector3.Scale(parent.lossyScale, localScaleValue);

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>
        /// Applies lossyScale and then rotation, so there is no skew; Unity uses the full matrix,
        /// which gives different results under non-uniform parent scale with rotated children.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(scale.x != 0f ? local.x / scale.x : 0f, scale.y != 0f ? local.y / scale.y : 0f, scale.z != 0f ? local.z / scale.z : 0f);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Rotate(Vector3 eulers) => localRotationValue = localRotationValue * Quaternion.Euler(eulers);

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        /// <summary>
        /// Moves along world axes here; Unity's one-argument Translate moves along the transform's
        /// own axes (Space.Self).
        /// </summary>
        public void Translate(Vector3 translation) => position += translation;

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }
    }
}
