/*
 * Jiggle bar hinged on the top rigidbody of the humanoid ragdoll it belongs to. AwakeEx waits for
 * the humanoid service, then fixes the hinge point and LocalToWorld from the poses at that moment.
 * GetAdditionalAngles turns the bar 180 degrees about y while the humanoid is flipped.
 */
using System.Collections;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Math;
using GALDAVIA.Entities.Humanoid;
using UnityEngine;

namespace GALDAVIA.Entities
{
    public class HumanoidArmsJiggleHingeBar : AJiggleHingeBar
    {
        private Rigidbody2D parentRigidbody;
        private PhysicsEntity_Humanoid humanoid;
        private Vector2 localHingePosition;
        private Quaternion localToWorld;

        protected override Rigidbody2D ParentRigidbody => parentRigidbody;
        protected override Vector2 LocalHingePosition => localHingePosition;
        protected override Quaternion LocalToWorld => localToWorld;

        protected override IEnumerable AwakeEx()
        {
            yield return InitializationBehaviour.WaitAll(base.AwakeEx(), this.GetService<PhysicsEntity_Humanoid>(out humanoid));

            parentRigidbody = humanoid.Ragdoll.TopRigidbody;
            // Converts the bar's world position into the parent body's local space, so the hinge
            // moves with the body.
            localHingePosition = ParentRigidbody.GetPoint(transform.position.XY());
            // Computed once from the rotations at awake and not updated later.
            localToWorld = QuaternionHelper.FromToRotation(parentRigidbody.transform.rotation, transform.rotation);
        }

        protected override Vector3 GetAdditionalAngles()
        {
            Vector3 additionalAngles = new Vector3(0, 0, 0);

            if (humanoid.Flipped)
            {
                additionalAngles.y = 180;
            }

            return additionalAngles;
        }
    }
}
