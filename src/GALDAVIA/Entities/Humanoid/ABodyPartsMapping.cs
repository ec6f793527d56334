/*
 * Maps a position on a body to its rigidbody and body part config: subclasses turn a position into
 * a local height, and the serialized BodyParts resolves that height into a config.
 */
using UnityEngine;

namespace GALDAVIA.Entities.Humanoid
{
    public abstract class ABodyPartsMapping : MonoBehaviour
    {
        protected const float minimumOffset = 0.00001f;
        [SerializeField] private BodyParts _bodyParts;

        public abstract Rigidbody2D GetMappedRigidbody(Vector2 position);

        public BodyParts BodyParts => _bodyParts;

        public BodyParts.BodyPartConfig GetMappedBodyPartConfig(Vector2 position)
        {
            return BodyParts.GetMappedBodyPartConfig(GetLocalHeigthAtPosition(position));
        }

        protected abstract float GetLocalHeigthAtPosition(Vector2 position);
    }
}
