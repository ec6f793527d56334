/// <summary>
/// Same as the emerge animator but fires "vanish"; VanishAnimationFinished ends the run.
/// </summary>
public class VanishVisibilityAnimator : AVisibilityAnimator_Generic
{
	protected override void StartSync()
	{
		animator.ResetTrigger("vanish");
		animator.SetTrigger("vanish");
		animator.Update(0);
	}

	public void VanishAnimationFinished()
	{
		AnimationFinished();
	}
}
