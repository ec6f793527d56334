/*
 * Moves the assigned Rigidbody2D right every frame at a speed picked once in Awake, between 1.3
 * and 1.7 units per second. After AddComponent, rigidbody2D has to be assigned before the first
 * Update.
 */
using UnityEngine;

public class TestWalkerBehaviour : MonoBehaviour
{
    #region public fields

    public Rigidbody2D rigidbody2D;

    #endregion

    #region private fields

    private float speed;

    #endregion

    #region const and static

    private static readonly Vector2 Direction = new Vector2(1, 0);

    #endregion

    #region unity methods

    private void Awake()
    {
        speed = ZALVETIA.Essentials.Math.RandomHelper.Range(1.3f, 1.7f);
    }

    private void Update()
    {
        // For example, speed 1.5 and deltaTime 0.02 move the body 0.03 to the right in that frame.
        rigidbody2D.position += Direction * speed * Time.deltaTime;
    }

    #endregion
}
