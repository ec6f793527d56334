using System;
using UnityEngine;

namespace GALDAVIA.Entities.Damage
{
    /// <summary>
    /// Passes on the collisions of the body it sits on.
    /// </summary>
    public class CollisionSensor : MonoBehaviour
    {
        /// <summary>
        /// Raised from Unity's collision callbacks with the Collision2D as given. With no
        /// subscriber the ?. makes each callback do nothing.
        /// </summary>
        public event Action<Collision2D> Collided;
        public event Action<Collision2D> CollisionStayed;
        public event Action<Collision2D> CollisionExited;

        /// <summary>
        /// Unity finds these callbacks by name, so renaming one silently stops its event.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D collision)
        {
            Collided?.Invoke(collision);
        }

        private void OnCollisionStay2D(Collision2D collision)
        {
            CollisionStayed?.Invoke(collision);
        }

        private void OnCollisionExit2D(Collision2D collision)
        {
            CollisionExited?.Invoke(collision);
        }
    }
}
