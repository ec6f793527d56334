// Stand-in for UnityEngine.Collision2D and ContactPoint2D: plain data a behaviour receives in
// OnCollisionEnter2D and the like; the stand-in makes no contacts itself (tests fill them in).
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        public Vector2 point { get; set; }

        public Vector2 normal { get; set; }

        public Vector2 relativeVelocity { get; set; }

        public float normalImpulse { get; set; }
    }

    public class Collision2D
    {
        /// <summary>The other collider.</summary>
        public Collider2D collider { get; set; }

        public Vector2 relativeVelocity { get; set; }

        public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];

        public int contactCount => contacts.Length;

        public ContactPoint2D GetContact(int index) => contacts[index];
    }
}
