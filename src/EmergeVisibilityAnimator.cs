/// <summary>
/// Plays the "emerge" trigger; the run ends when EmergeAnimationFinished calls AnimationFinished.
/// </summary>
public class EmergeVisibilityAnimator : AVisibilityAnimator_Generic
{
	protected override void StartSync()
	{
		// Resetting first clears a stale trigger, and Update(0) applies the new one this frame.
		animator.ResetTrigger("emerge");
		animator.SetTrigger("emerge");
		animator.Update(0);
	}

	virtual public void EmergeAnimationFinished()
	{
		AnimationFinished();
	}
}
