/*
 * Gives a 2D body its starting velocity, direction times speed, when the consistent physics
 * simulation initializes. It registers with PhysicsStepper while enabled. Of the three hooks it
 * offers, only InitializeSimulation does anything; BeforePhysics2D and UpdateConsistent return
 * null. Direction and speed are stored with the scene, and the velocity takes part in component
 * snapshots through RbVelocity.
 */
using UnityEngine;
using ZALVETIA.Snapshots;
using ZALVETIA.GameSDK.ConsistentPhysics;

[SerializeWithSceneAttribute]
public class Cannonball : ASnapshotComponent, IConsistentPhysicsService
{
    #region serialized fields

    /// <summary>
    /// Not normalized, so its length scales the speed: (0.6, 0.8) with speed 5 gives (3, 4), length
    /// 5, but (1, 1) with speed 5 gives a length of about 7.07.
    /// </summary>
    [SerializeField]
    [SerializeDataWithSceneAttribute(0, false)]
    private Vector2 direction = default;

    [SerializeField]
    [SerializeDataWithSceneAttribute(1, false)]
    private float speed = default;

    [SerializeField]
    [Range(10, 100)]
    private int _order = 10;

    #endregion

    #region properties

    public int Order => _order;

    public System.Action InitializeSimulation => InitializeVelocity;

    public System.Action BeforePhysics2D => null;

    public System.Action UpdateConsistent => null;

    [ComponentSnapshot(false)]
    private Vector2 RbVelocity
    {
        // Looks up the Rigidbody2D on every access, so the same GameObject must carry one.
        get => GetComponent<Rigidbody2D>().velocity;
        set => GetComponent<Rigidbody2D>().velocity = value;
    }

    #endregion

    #region unity methods

    private void OnEnable()
    {
        PhysicsStepper.RegisterConsistentService(this);
    }

    private void OnDisable()
    {
        PhysicsStepper.UnRegisterConsistentService(this);
    }

    #endregion

    #region private methods

    private void InitializeVelocity()
    {
        RbVelocity = direction * speed;
    }

    #endregion
}
