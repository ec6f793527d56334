/*
 * Jiggle bar hinged on a rigidbody set in the inspector, with the hinge point and LocalToWorld
 * fixed from the poses at awake and no extra Euler angles.
 */
using System.Collections;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Math;
using UnityEngine;

namespace GALDAVIA.Entities
{
    public class VehicleJiggleHingeBar : AJiggleHingeBar
    {
        /// <summary>
        /// Must be assigned before AwakeEx, which reads it.
        /// </summary>
        [SerializeField] public Rigidbody2D parentRigidbody;
        private Vector2 localHingePosition;
        private Quaternion localToWorld;

        protected override Rigidbody2D ParentRigidbody => parentRigidbody;
        protected override Vector2 LocalHingePosition => localHingePosition;
        protected override Quaternion LocalToWorld => localToWorld;

        protected override IEnumerable AwakeEx()
        {
            yield return base.AwakeEx();
            localHingePosition = ParentRigidbody.GetPoint(transform.position.XY());
            localToWorld = QuaternionHelper.FromToRotation(parentRigidbody.transform.rotation, transform.rotation);
        }
    }
}
