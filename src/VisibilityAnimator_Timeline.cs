/*
 * Plays a Timeline asset on the sibling PlayableDirector as the show/hide animation. Sync assigns
 * the asset, rewinds, plays and evaluates the first frame, then waits. While the component is
 * enabled, the director's stopped event calls AnimationFinished, which clears Playing and ends the
 * wait. Optional flags jump the timeline to its final frame when it is skipped or interrupted.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;
using ZALVETIA.Essentials.Coroutines;

[RequireComponent(typeof(PlayableDirector))]
public class VisibilityAnimator_Timeline : AVisibilityAnimator
{
    [SerializeField]
    private PlayableAsset playableAsset;

    [SerializeField]
    private bool evaluateLastFrameOnInterrupt;

    [SerializeField]
    private bool evaluateLastFrameOnSkip;

    private PlayableDirector playableDirector;

    protected override void Awake()
    {
        playableDirector = GetComponent<PlayableDirector>();
        // Turning off play-on-awake and stopping first keeps the director idle until Sync starts
        // it. With no extrapolation it stops at the end, which raises stopped.
        playableDirector.playOnAwake = false;
        playableDirector.Stop();
        playableDirector.extrapolationMode = DirectorWrapMode.None;

        base.Awake();
    }

    protected override void OnEnableEx()
    {
        playableDirector.stopped += StoppedCallback;
        base.OnEnableEx();
    }

    protected override void OnDisableEx()
    {
        // Unsubscribing before Stop keeps this stop out of StoppedCallback; base.OnDisableEx still
        // calls AnimationFinished.
        playableDirector.stopped -= StoppedCallback;
        playableDirector.Stop();

        base.OnDisableEx();
    }

    public override void Skip()
    {
        base.Skip();

        if (evaluateLastFrameOnSkip)
        {
            TryEvaluateLastFrame();
        }
    }

    public override void StopAnimation()
    {
        // Checked before base.StopAnimation, which clears Playing.
        if (evaluateLastFrameOnInterrupt && Playing)
        {
            TryEvaluateLastFrame();
        }
        base.StopAnimation();
    }

    private void StoppedCallback(PlayableDirector director)
    {
        // Ignores stop events from any director other than the sibling one.
        if (playableDirector == director)
        {
            AnimationFinished();
        }
    }

    /// <summary>
    /// Playing, seeking to the duration and pausing leaves the director holding the last frame
    /// instead of stopping. The deferred evaluation then applies that frame to the bound objects.
    /// </summary>
    private void TryEvaluateLastFrame()
    {
        playableDirector.playableAsset = playableAsset;
        playableDirector.Play();
        playableDirector.time = playableDirector.duration;
        playableDirector.Pause();
        // set GameObjects to their finishing state
        playableDirector.DeferredEvaluate();
    }

    protected override IEnumerable Sync(CustomCoroutines.SyncMode mode)
    {
        if (playableAsset == null)
        {
            yield break;
        }
        playableDirector.playableAsset = playableAsset;

        playableDirector.time = 0;
        playableDirector.Play();
        // Evaluating right away applies frame 0 now rather than on the director's next update.
        playableDirector.Evaluate();

        Playing = true;
        while (Playing)
        {
            yield return null;
        }
    }
}
