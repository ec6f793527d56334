/*
 * Animator-driven variant. Sync installs the configured controller, sets Playing and calls the
 * StartSync hook, where subclasses fire their trigger. It then yields once per frame until Playing
 * is cleared.
 */
using System.Collections;

using UnityEngine;

using ZALVETIA.Essentials.Coroutines;

[RequireComponent(typeof(Animator))]
abstract public class AVisibilityAnimator_Generic : AVisibilityAnimator
{
	[SerializeField]
	protected RuntimeAnimatorController controller;

	protected Animator animator;

	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();

		animator = GetComponent<Animator>();
	}

	virtual protected void StartSync() { }

	protected override IEnumerable Sync(CustomCoroutines.SyncMode mode)
	{
		if (controller == null)
		{
			// Without a controller the run ends at once and Playing is never set.
			yield break;
		}

		if (animator.runtimeAnimatorController != controller)
		{
			animator.runtimeAnimatorController = controller;
		}

		Playing = true;

		StartSync();

		while(Playing)
		{
			yield return null;
		}
	}
}
