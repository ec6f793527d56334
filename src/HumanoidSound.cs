/*
 * Plays a humanoid's sounds from its gameplay events. These are voice lines when attacked or
 * alerted, a death sound on entering the Severed intent, a ladder loop while teleporting, impact
 * sounds chosen by impulse, and a sliding loop while the ragdoll slides along colliders. Handlers
 * are attached on enable and removed on disable, where each source is null-checked. Sounds that
 * must be stopped later are held in PoolableReference fields. Only one voice plays at a time, and
 * a new voice, the death sound or an impact sound stops the current one.
 */
using System.Collections.Generic;
using CS.AudioToolkit;
using System.Collections;
using ZALVETIA.Essentials;
using UnityEngine;
using GALDAVIA.Entities.Humanoid;
using GALDAVIA.Entities.Damage;
using GALDAVIA.StimulusSystem;
using GALDAVIA.Sim;

public class HumanoidSound : InitializationBehaviour
{
    [SerializeField]
    private string died = string.Empty;
    [SerializeField]
    private string wasAlerted = string.Empty;
    [SerializeField]
    private string attacked = string.Empty;
    [SerializeField]
    private string sliding = string.Empty;
    [SerializeField]
    private float slidingSpeedThreshold = 1;
    [SerializeField]
    private string climbingLadder = string.Empty;

    [SerializeField]
    private List<ThresholdAudioItem> impactAudioItems = new List<ThresholdAudioItem>();

    private readonly PoolableReference<AudioObject> slidingReference = new PoolableReference<AudioObject>();
    private readonly PoolableReference<AudioObject> climbingLadderReference = new PoolableReference<AudioObject>();
    private readonly PoolableReference<AudioObject> voiceReference = new PoolableReference<AudioObject>();

    /// <summary>
    /// Colliders currently in sliding contact; the sliding loop plays while this list holds at
    /// least one collider and stops once it is empty.
    /// </summary>
    private List<Collider2D> collidersTouchingDuringSliding = new List<Collider2D>();

    private PhysicsEntity_Humanoid humanoid;
    private StimulusAgent stimulusAgent;
    private MeleeAgent meleeAgent;
    private BodyPart[] bodyParts;
    private CollisionSensor[] collisionSensors;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(out humanoid, null, false, true, true),
            GetService(out meleeAgent, null, false, true, true),
            TryGetService(out stimulusAgent)
        );

        // Includes inactive children, so parts that are disabled now still get handlers in
        // OnEnableEx.
        bodyParts = humanoid.GetComponentsInChildren<BodyPart>(true);
        collisionSensors = humanoid.GetComponentsInChildren<CollisionSensor>(true);
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        meleeAgent.Attacked += OnAttacked;
        // stimulusAgent comes from TryGetService and may be absent, so the alert voice is
        // optional.
        if (stimulusAgent != null)
        {
            stimulusAgent.Alerted += OnAlerted;
        }
        humanoid.StateChanged += OnHumanoidStateChanged;

        foreach (var item in bodyParts)
        {
            item.Impacted += OnImpacted;
        }

        foreach (var item in collisionSensors)
        {
            item.CollisionStayed += OnCollisionStayed;
            item.CollisionExited += OnCollisionExited;
        }
    }

    protected override void OnDisableEx()
    {
        foreach (var item in collisionSensors)
        {
            if (item == null)
            {
                continue;
            }
            item.CollisionStayed -= OnCollisionStayed;
            item.CollisionExited -= OnCollisionExited;
        }

        foreach (var item in bodyParts)
        {
            if (item == null)
            {
                continue;
            }
            item.Impacted -= OnImpacted;
        }

        if (humanoid != null)
        {
            humanoid.StateChanged -= OnHumanoidStateChanged;
        }

        if (stimulusAgent != null)
        {
            stimulusAgent.Alerted -= OnAlerted;
        }
        if (meleeAgent != null)
        {
            meleeAgent.Attacked -= OnAttacked;
        }
        base.OnDisableEx();
    }

    private void OnHumanoidStateChanged(HumanoidState fromState, HumanoidState toState)
    {
        // Severing stops the voice and plays the death sound attached to the ragdoll, so the sound
        // follows the body.
        if (fromState.Intent != Intent.Severed && toState.Intent == Intent.Severed)
        {
            StopVoice();
            PlayOnRagdollTopRigidbody(died, true);
        }
        else if (fromState.Intent == Intent.None && toState.Intent == Intent.Teleporting)
        {
            climbingLadderReference.Set(PlayOnCapsuleTopRigidbody(climbingLadder, true));
        }

        // This check is separate from the chain above, so leaving Teleporting stops the ladder
        // loop even when the new intent is Severed.
        if (fromState.Intent == Intent.Teleporting && climbingLadderReference.Get() != null)
        {
            climbingLadderReference.Get().Stop();
            climbingLadderReference.Reset();
        }
    }

    public void PlayVoice(string voice)
    {
        StopVoice();
        // The voice is played at the capsule top's current position, not attached, so it does not
        // follow the body.
        voiceReference.Set(PlayOnCapsuleTopRigidbody(voice, false));
    }

    private void StopVoice()
    {
        if (voiceReference.Get() != null)
        {
            voiceReference.Get().Stop();
            voiceReference.Reset();
        }
    }

    private void OnAttacked()
    {
        PlayVoice(attacked);
    }

    private void OnAlerted()
    {
        PlayVoice(wasAlerted);
    }

    private void OnImpacted(float impulse)
    {
        // Scans from the end and plays only the first match, which is the last entry in list order
        // whose threshold the impulse reaches. With thresholds 1, 5 and 10, an impulse of 7 plays
        // the 5 entry and an impulse below 1 plays nothing.
        for (int i = impactAudioItems.Count - 1; i >= 0; i--)
        {
            ThresholdAudioItem item = impactAudioItems[i];
            if (impulse >= item.threshold)
            {
                StopVoice();
                // Plays on the body that currently drives physics: the capsule when only it is
                // active, the ragdoll otherwise.
                if (humanoid.State.PhysicsSetup == PhysicsSetup.CapsuleOnly)
                {
                    PlayOnCapsuleTopRigidbody(item.audioItem, false);
                }
                else
                {
                    PlayOnRagdollTopRigidbody(item.audioItem, false);
                }
                return;
            }
        }
    }

    private void OnCollisionStayed(Collision2D collision)
    {
        // Sliding is only detected while the humanoid is a ragdoll.
        if (humanoid.State.PhysicsSetup != PhysicsSetup.Ragdoll)
        {
            return;
        }

        bool isSliding = false;
        foreach (var item in collision.contacts)
        {
            Vector2 normal = item.normal;
            // The contact's tangent is the normal rotated by 90 degrees. For example, normal (0,1)
            // gives (-1,0), and relative velocity (3, 0.5) yields a dot of -3, which counts as
            // sliding when slidingSpeedThreshold is 3 or less.
            Vector2 slidingDirection = new Vector2(-normal.y, normal.x);
            if (Mathf.Abs(Vector2.Dot(item.relativeVelocity, slidingDirection)) >= slidingSpeedThreshold)
            {
                isSliding = true;
                // The Contains check keeps each collider in the list only once.
                if (collidersTouchingDuringSliding.Contains(collision.collider))
                {
                    break;
                }
                collidersTouchingDuringSliding.Add(collision.collider);
                break;
            }
        }

        // A collider whose contacts all move slower than the threshold no longer counts as
        // sliding.
        if (!isSliding)
        {
            collidersTouchingDuringSliding.Remove(collision.collider);
        }

        UpdateSlidingSound();
    }

    private void OnCollisionExited(Collision2D collision)
    {
        collidersTouchingDuringSliding.Remove(collision.collider);
        UpdateSlidingSound();
    }

    private void UpdateSlidingSound()
    {
        if (collidersTouchingDuringSliding.Count == 0)
        {
            if (slidingReference.Get() != null)
            {
                slidingReference.Get().Stop();
                slidingReference.Reset();
            }
            return;
        }
        
        // Starts the loop only once; it stays attached to the ragdoll top until the list empties.
        if (slidingReference.Get() == null)
        {
            slidingReference.Set(PlayOnRagdollTopRigidbody(sliding, true));
        }
    }

    private AudioObject PlayOnCapsuleTopRigidbody(string audioItem, bool attach)
    {
        return PlayAtOrOnTransform(audioItem, humanoid.Capsule.TopRigidbody.transform, attach);

    }

    private AudioObject PlayOnRagdollTopRigidbody(string audioItem, bool attach)
    {
        return PlayAtOrOnTransform(audioItem, humanoid.Ragdoll.TopRigidbody.transform, attach);
    }

    private AudioObject PlayAtOrOnTransform(string audioItem, Transform transform, bool attach)
    {
        // Attached sounds follow the transform; otherwise the sound stays at the position the
        // transform had when it was played.
        if (attach)
        {
            return AudioController.Play(audioItem, transform);
        }
        else
        {
            return AudioController.Play(audioItem, transform.position);
        }
    }

    [System.Serializable]
    public struct ThresholdAudioItem
    {
        public float threshold;
        public string audioItem;
    }
}
