/*
 * Records and restores settings common to every 2D collider on this object: effector and composite
 * use, trigger flag, offset and shared physics material. Subclasses call this BeforeSnapshot first
 * and cast the cached collider to their own type.
 */
using UnityEngine;

namespace ZALVETIA.Snapshots
{
    public class ACollider2DSnapshot : ASnapshotComponent
    {
        [System.NonSerialized] protected Collider2D collider2D;

        public override void BeforeSnapshot()
        {
            // Looked up once and then kept; every setter below reads it, and restore only reaches
            // components that were snapshotted before, so it is set by then.
            if (collider2D == null)
                collider2D = GetComponent<Collider2D>();
        }

        [ComponentSnapshot(false)]
        public bool UsedByEffector
        {
            get { return collider2D.usedByEffector; }
            set
            {
                // Writes only when the value differs, so restoring an unchanged flag leaves the
                // collider untouched.
                if (collider2D.usedByEffector != value)
                    collider2D.usedByEffector = value;
            }
        }

        [ComponentSnapshot(false)]
        public bool UsedByComposite
        {
            get { return collider2D.usedByComposite; }
            set
            {
                if (collider2D.usedByComposite != value)
                    collider2D.usedByComposite = value;
            }
        }

        [ComponentSnapshot(false)]
        public bool IsTrigger
        {
            get { return collider2D.isTrigger; }
            set { collider2D.isTrigger = value; }
        }

        [ComponentSnapshot(false)]
        public Vector2 Offset
        {
            get { return collider2D.offset; }
            set { collider2D.offset = value; }
        }
        
        /// <summary>
        /// Marked as a reference, so the material object itself is stored and reassigned on restore
        /// instead of being serialized.
        /// </summary>
        [ComponentSnapshot(true)]
        public PhysicsMaterial2D SharedMaterial
        {
            get { return collider2D.sharedMaterial; }
            set { collider2D.sharedMaterial = value; }
        }
    }
}
