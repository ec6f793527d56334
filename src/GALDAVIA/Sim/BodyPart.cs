using System;
using UnityEngine;

namespace GALDAVIA.Sim
{
    /// <summary>
    /// A part of a body that collisions hit and that can be destroyed (e.g. severed).
    /// </summary>
    public class BodyPart : MonoBehaviour
    {
        /// <summary>
        /// Raised with the impulse of each collision the part takes.
        /// </summary>
        public event Action<float> Impacted;

        public bool Destroyed { get; set; }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            float impulse = 0f;

            for (int i = 0; i < collision.contactCount; i++)
                impulse += collision.GetContact(i).normalImpulse;

            Impacted?.Invoke(impulse);
        }
    }
}
