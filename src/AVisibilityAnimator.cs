/*
 * Base for show/hide animations. StartAnimation starts the synchronization, and subclasses supply
 * the animation by overriding Sync. A run lasts while Playing is true: subclasses set it when they
 * start, and AnimationFinished or StopAnimation clear it. Clearing it also ends the high
 * frame-rate request.
 */
using System;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Coroutines;
using UnityEngine;

abstract public class AVisibilityAnimator : SyncInitializationBehaviour
{
    [SerializeField]
    protected float delay;

    public float Delay => delay;

    bool _playing;
    public bool Playing
    {
        get { return _playing; }
        protected set
        {
            // Returning on an unchanged value keeps the begin and end requests for high frame rate
            // paired one to one.
            if (_playing == value)
                return;
            _playing = value;
            if (_playing)
                FrameRateController.BeginRequestHighFPS();
            else
                FrameRateController.EndRequestHighFPS();
        }
    }

    /// <summary>
    /// Cleared after each invocation and on StopAnimation, so a subscriber hears at most one end
    /// and must subscribe again for the next run.
    /// </summary>
    public event Action OnNextAnimationEnded;

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        Playing = false;
        InterruptAndResetSyncronization();
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        InterruptAndResetSyncronization();
        // Disabling mid-run still counts as finishing, so pending listeners are told rather than
        // left waiting.
        AnimationFinished();
    }

    public void StartAnimation()
    {
        StartSyncronization();
    }

    public virtual void Skip()
    {
    }

    public virtual void StopAnimation()
    {
        Playing = false;
        InterruptAndResetSyncronization();
        // Stopping drops listeners without invoking them, unlike AnimationFinished.
        OnNextAnimationEnded = null;
    }

    protected virtual void AnimationFinished()
    {
        Playing = false;
        OnNextAnimationEnded?.Invoke();
        OnNextAnimationEnded = null;
    }
}
