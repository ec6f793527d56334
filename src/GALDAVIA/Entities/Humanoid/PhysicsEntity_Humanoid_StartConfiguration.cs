using System;
using UnityEngine;

namespace GALDAVIA.Entities.Humanoid
{
    /// <summary>
    /// How a humanoid's bodies are set up when the simulation starts.
    /// </summary>
    [Serializable]
    public class PhysicsEntity_Humanoid_StartConfiguration
    {
        [SerializeField] private Vector2 velocity;
        [SerializeField] private float bottomPelvisRotation;
        [SerializeField] private float topPelvisRotation;

        public Vector2 Velocity { get => velocity; set => velocity = value; }

        /// <summary>
        /// Degrees of the lower half of a ragdoll.
        /// </summary>
        public float BottomPelvisRotation { get => bottomPelvisRotation; set => bottomPelvisRotation = value; }

        /// <summary>
        /// Degrees of the upper half of a ragdoll.
        /// </summary>
        public float TopPelvisRotation { get => topPelvisRotation; set => topPelvisRotation = value; }

        /// <summary>
        /// The humanoid's facing at the start; taken from the entity.
        /// </summary>
        [field: NonSerialized]
        public bool Flipped { get; set; }
    }
}
