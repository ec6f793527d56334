/*
 * Stretches a 2D capsule collider to span the distance between two rigidbodies, clamped between
 * the capsule's width and a maximum height. The maximum is the height recorded in Awake, reduced
 * by a shrink fraction once a linked body part is destroyed, and the same reduction lowers an
 * optional slider joint's upper limit. ConsistentUpdate does the resizing and relies on Awake
 * having captured the initial height, joint limit and offset direction. Size and offset are
 * snapshot properties that read and write the collider directly.
 */
using ZALVETIA.Snapshots;
using GALDAVIA.Entities.Humanoid;
using GALDAVIA.Sim;
using UnityEngine;

public class ExpandingCapsuleCollider : ASnapshotComponent {

    [SerializeField]
    private CapsuleCollider2D capsuleCollider;
    [SerializeField]
    private Rigidbody2D rigidbody1;
    [SerializeField]
    private Rigidbody2D rigidbody2;
    [SerializeField]
    private float additionalOffset;
    [SerializeField, Range(0f, 0.9f)]
    private float shrinkFactor = 0.3f;
    [SerializeField]
    private BodyPart shrinkWhenDestroyed;
    [SerializeField]
    private SliderJoint2D shrinkLimits;

    [ComponentSnapshot(false)]
    private Vector2 size { get { return capsuleCollider.size; } set { capsuleCollider.size = value; } }
    [ComponentSnapshot(false)]
    private Vector2 offset { get { return capsuleCollider.offset; } set { capsuleCollider.offset = value; } }

    private float initialHeight;
    private float initialJointLimit;

    /// <summary>
    /// Makes the capsule keep growing toward the side its offset pointed at start; Mathf.Sign
    /// returns 1 for a zero offset.
    /// </summary>
    private float startOffsetSign = 1f;

    private float CurrentShrinkFactor {
        // No shrink while the linked part is unassigned or not destroyed.
        get { return shrinkWhenDestroyed == null || !shrinkWhenDestroyed.Destroyed ? 0f : shrinkFactor; }
    }

    private float CurrentShrinkDistance {
        get { return initialHeight * CurrentShrinkFactor; }
    }

    public float CurrentMaxHeight {
        get { return initialHeight -  CurrentShrinkDistance; }
    }

    public float CurrentMaxExpansion {
        get { return CurrentMaxHeight - capsuleCollider.size.x / 2f - additionalOffset; }
    }

    //
    // Unity Callbacks, Methods
    //

    private void Awake() {
        initialHeight = capsuleCollider.size.y;
        if (shrinkLimits != null) {
            initialJointLimit = shrinkLimits.limits.max;
        }

        startOffsetSign = Mathf.Sign(capsuleCollider.offset.y);
    }


    public void ConsistentUpdate() {
        var width = capsuleCollider.size.x;
        var offsetAbs = width / 2f;

        var newLen = Vector2.Distance(rigidbody1.position, rigidbody2.position) + offsetAbs + additionalOffset;
        
        // Example: width 0.4, bodies 2 apart and offset 0.1 give 2.3; with initial height 3 and
        // shrink 0.3 on a destroyed part the cap is 2.1, so 2.1 is used.
        newLen = Mathf.Max(width, Mathf.Min(CurrentMaxHeight, newLen));

        if(shrinkLimits != null) {
            var limits = shrinkLimits.limits;
            limits.max = initialJointLimit - CurrentShrinkDistance;
            shrinkLimits.limits = limits;
        }

        capsuleCollider.size = new Vector2(width, newLen);
        // Offsetting by half the length minus the end-cap radius keeps the near end fixed half a
        // width behind the origin while the far end stretches.
        capsuleCollider.offset = new Vector2(0, startOffsetSign * (newLen / 2f - offsetAbs));
    }
}
