/*
 * Knocks a humanoid off a vehicle when the rotations of their two bodies drift too far apart.
 * While enabled, each instance is registered with the HumanoidVehicleAttachmentHandler singleton.
 * CheckAngle does nothing unless the humanoid's intent is RidingPickup. Otherwise it fires a Hit
 * transition once the shortest angle between the bodies reaches angleLimit.
 */
using UnityEngine;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;
using GALDAVIA.Entities.Humanoid;

public class HumanoidVehicleAttachment : MonoBehaviour
{
    [Header("Requires HingeJoint2D and IgnoreCollisions to be setup correctly")]
    [SerializeField]
    private Rigidbody2D vehicleBody = null;
    [SerializeField]
    private Rigidbody2D humanoidBody = null;

    [SerializeField]
    [Tooltip("Falls off if angle between humanoid and vehicle beyond this limit is reached.")]
    private float angleLimit = 30;

    #region private fields

    private PhysicsEntity_Humanoid humanoid = null;

    #endregion

    #region unity methods

    private void Awake()
    {
        // Searches humanoidBody's own object and its parents for the humanoid entity that owns the
        // body.
        humanoid = humanoidBody.GetComponentInParent<PhysicsEntity_Humanoid>();
    }

    protected void OnEnable()
    {
        HumanoidVehicleAttachmentHandler.instance.Register(this);
    }
    protected void OnDisable()
    {
        // OnDisable also runs when objects are destroyed, for example on scene unload, so the
        // handler's existence is checked before unregistering.
        if (HumanoidVehicleAttachmentHandler.DoesSingletonInstanceExist(false))
        {
            HumanoidVehicleAttachmentHandler.instance.Unregister(this);
        }
    }

    #endregion

    #region public methods

    public void CheckAngle()
    {
        if (humanoid.State.Intent != Intent.RidingPickup)
        {
            return;
        }

        // DeltaAngle takes the shortest difference: vehicle 350 and humanoid 15 give 25, below the
        // default 30, so the rider stays on. With vehicle 0 and humanoid 30, the difference equals
        // the limit and Hit fires.
        if (Mathf.Abs(Mathf.DeltaAngle(vehicleBody.rotation, humanoidBody.rotation)) >= angleLimit)
        {
            humanoid.Fire(TransitionEvent.Hit);
        }
    }

    #endregion
}
