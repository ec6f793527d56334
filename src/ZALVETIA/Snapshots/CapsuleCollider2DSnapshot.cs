/*
 * Adds the capsule's size and direction to the collider snapshot, reading them through the base
 * collider cast to CapsuleCollider2D.
 */
using UnityEngine;

namespace ZALVETIA.Snapshots
{
    [RequireComponent(typeof(CapsuleCollider2D))]
    public class CapsuleCollider2DSnapshot : ACollider2DSnapshot
    {
        [System.NonSerialized] protected CapsuleCollider2D collider;

        public override void BeforeSnapshot()
        {
            // The base call must come first, since it fills collider2D, which the cast below
            // reads.
            base.BeforeSnapshot();

            collider = collider2D as CapsuleCollider2D;
        }

        [ComponentSnapshot(false)]
        public Vector2 size
        {
            get { return collider.size; }
            set { collider.size = value; }
        }

        [ComponentSnapshot(false)]
        public CapsuleDirection2D direction
        {
            get { return collider.direction; }
            set { collider.direction = value; }
        }
    }
}
