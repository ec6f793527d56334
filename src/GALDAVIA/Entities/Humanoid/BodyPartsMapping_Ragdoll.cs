using UnityEngine;

namespace GALDAVIA.Entities.Humanoid
{
    /// <summary>
    /// Maps a position to the ragdoll's bodies: the height along the line from the bottom to the
    /// top body, and the body nearest to it.
    /// </summary>
    public class BodyPartsMapping_Ragdoll : ABodyPartsMapping
    {
        [SerializeField] private Ragdoll ragdoll;

        public override Rigidbody2D GetMappedRigidbody(Vector2 position)
        {
            Rigidbody2D nearest = null;
            float nearestDistance = float.PositiveInfinity;

            foreach (var rigidbody in new[] { ragdoll.BottomRigidbody, ragdoll.BottomPelvisRigidbody, ragdoll.TopPelvisRigidbody, ragdoll.TopRigidbody })
            {
                float distance = (rigidbody.position - position).sqrMagnitude;

                if (distance < nearestDistance)
                {
                    nearest = rigidbody;
                    nearestDistance = distance;
                }
            }

            return nearest;
        }

        /// <summary>
        /// 0 at the bottom body, 1 at the top body, clamped.
        /// </summary>
        protected override float GetLocalHeigthAtPosition(Vector2 position)
        {
            Vector2 bottom = ragdoll.BottomRigidbody.position;
            Vector2 axis = ragdoll.TopRigidbody.position - bottom;
            float length = Mathf.Max(axis.magnitude, minimumOffset);
            return Mathf.Clamp01(Vector2.Dot(position - bottom, axis / length) / length);
        }
    }
}
