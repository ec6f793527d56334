/*
 * Records and restores a 2D body's simulation flag, velocities, rotation, position, rotation
 * freeze and its Transform's local scale. Position and rotation are written to both the body and
 * its Transform.
 */
using UnityEngine;

namespace ZALVETIA.Snapshots
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class Rigidbody2DSnapshot : ASnapshotComponent
    {
        Rigidbody2D rigidbody2D;

        public override void BeforeSnapshot()
        {
            // Cached on the first snapshot; restore relies on it being set by then.
            if(rigidbody2D == null)
                rigidbody2D = GetComponent<Rigidbody2D>();
        }

        [ComponentSnapshot(false)]
        bool Simulated
        {
            get { return rigidbody2D.simulated; }
            set { rigidbody2D.simulated = value; }
        }

        [ComponentSnapshot(false)]
        Vector2 Velocity
        {
            get { return rigidbody2D.velocity; }
            set { rigidbody2D.velocity = value; }
        }

        [ComponentSnapshot(false)]
        float AngularVelocity
        {
            get { return rigidbody2D.angularVelocity; }
            set { rigidbody2D.angularVelocity = value; }
        }

        [ComponentSnapshot(false)]
        Vector3 Scale
        {
            get { return rigidbody2D.transform.localScale; }
            set { rigidbody2D.transform.localScale = value; }
        }

        [ComponentSnapshot(false)]
        float Rotation
        {
            get { return rigidbody2D.rotation; }
            set
            {
                // Only the z Euler angle is replaced, keeping the Transform's x and y, and the
                // body gets the same angle.
                var rotation = rigidbody2D.transform.rotation;
                rotation.eulerAngles = new Vector3(rotation.eulerAngles.x, rotation.eulerAngles.y, value);

                rigidbody2D.rotation = value;
                rigidbody2D.transform.rotation = rotation;
            }
        }

        [ComponentSnapshot(false)]
        Vector3 Position
        {
            // The body has only x and y, so z comes from the Transform to keep depth in the
            // snapshot.
            get { return new Vector3(rigidbody2D.position.x, rigidbody2D.position.y, rigidbody2D.transform.position.z); }
            set
            {
                // Assigning to the body's Vector2 position drops z while the Transform takes all
                // three values, so (1, 2, -5) sets the body to (1, 2) and the Transform to (1, 2,
                // -5).
                rigidbody2D.position = value;
                rigidbody2D.transform.position = value;
            }
        }

        [ComponentSnapshot(false)]
        bool FreezeRotation
        {
            get { return rigidbody2D.freezeRotation; }
            set { rigidbody2D.freezeRotation = value; }
        }
    }
}
