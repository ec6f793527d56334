/*
 * Switches a component on and off depending on whether the active input focus stack is one of its
 * listed stacks. On awake it can add the injected InputFocusStack's name to that list. While
 * enabled it follows the static ActiveFocusStackChanged event. Subclasses react in Activate and
 * DeActivate, which the Active setter calls only when the state flips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using UnityEngine;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
public abstract class InputFocusStackChecker : InitializationBehaviour
{
	[SerializeField] private bool useInjectedInputFocusStack = true;
	[SerializeField] private List<string> inputFocusStacksNames = new List<string>();

	private bool active;

	protected bool Active
	{
		get => active;
		set
		{
			// Skipping equal values keeps Activate and DeActivate paired, so subclasses never
			// register or unregister twice.
			if (active == value) return;

			active = value;

			if (active)
				Activate();
			else
				DeActivate();
		}
	}

	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();

		if (useInjectedInputFocusStack)
		{
			yield return GetService<InputFocusStack>(out var injectedFocusStack);
			inputFocusStacksNames.Add(injectedFocusStack.FocuserName);
		}
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();

		InputFocusStack.ActiveFocusStackChanged += InputFocusStack_Base_ActiveFocusStackChanged;
		// The event only fires on later changes, so the current stack is checked once here;
		// otherwise a component enabled while its stack is already active would stay inactive.
		InputFocusStack_Base_ActiveFocusStackChanged(InputFocusStack.ActiveStack);
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();

		InputFocusStack.ActiveFocusStackChanged -= InputFocusStack_Base_ActiveFocusStackChanged;
		this.Active = false;
	}

	protected abstract void Activate();

	protected abstract void DeActivate();

	private void InputFocusStack_Base_ActiveFocusStackChanged(InputFocusStack activeStack)
	{
		// A null active stack counts as not focused.
		Active = activeStack != null && inputFocusStacksNames.Contains(activeStack.FocuserName);
	}
}
}
