using System;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using UnityEngine;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
/// <summary>
/// A named input focus (a screen, a dialog): the stack enabled last is the active one, so a dialog
/// opening over a screen takes the controller input, and the screen gets it back when the dialog
/// closes.
/// </summary>
public class InputFocusStack : InitializationBehaviour
{
	[SerializeField] private string focuserName;

	/// <summary>
	/// The enabled stacks in the order they were enabled; the last one is active.
	/// </summary>
	private static readonly List<InputFocusStack> enabledStacks = new List<InputFocusStack>();

	/// <summary>
	/// Raised with the new active stack (null when none is enabled) whenever it changes.
	/// </summary>
	public static event Action<InputFocusStack> ActiveFocusStackChanged;

	public static InputFocusStack ActiveStack => enabledStacks.Count == 0 ? null : enabledStacks[enabledStacks.Count - 1];

	public string FocuserName => focuserName;

	protected override void OnEnableEx()
	{
		base.OnEnableEx();

		enabledStacks.Remove(this);
		enabledStacks.Add(this);
		ActiveFocusStackChanged?.Invoke(this);
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();

		var wasActive = ActiveStack == this;
		enabledStacks.Remove(this);
		if (wasActive)
			ActiveFocusStackChanged?.Invoke(ActiveStack);
	}
}
}
