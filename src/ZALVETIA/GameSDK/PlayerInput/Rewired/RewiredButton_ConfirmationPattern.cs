/*
 * Makes a button perform only after the player presses the required action several times in a row.
 * After every counted press, the required action is picked again at random from an allowed list.
 * It swaps the base single-action listener for one that hears every just-pressed button. That
 * listener ignores actions outside the list and any further press in the same frame. Matches are
 * counted in ControllerPatternPerformedCount, and every count change calls SetChanged so
 * visibility components can show progress.
 */
using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using Rewired;
using UnityEngine;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
public class RewiredButton_ConfirmationPattern : RewiredButton
{
	[SerializeField] private int controllerPatternLength = 3;
	[SerializeField] private List<string> allowedButtonActions = new List<string>() { "Submit" };
	public int ControllerPatternPerformedCount
	{
		get => _controllerPatternPerformedCount;
		private set
		{
			_controllerPatternPerformedCount = value;
			SetChanged();
		}
	}
	private int _controllerPatternPerformedCount;

	protected override IEnumerable AwakeEx()
	{
		// Auto-perform on select is turned off before the base awake, so a navigation selection
		// cannot perform without the pattern.
		autoPerformOnSelect = false;

		yield return base.AwakeEx();
	}
	
	private int lastActionFrameCount = -1;
	
	private void PerformAction(InputActionEventData obj)
	{
		if (!allowedButtonActions.Contains(obj.actionName))
			return;

		// Only the first allowed press in a frame counts, so one frame cannot advance the pattern
		// twice.
		if (lastActionFrameCount == Time.frameCount)
			return;

		lastActionFrameCount = Time.frameCount;
		
		if (obj.actionName == this.Action)
		{
			// With length 3 the button performs on the third correct press in a row; the next
			// perform needs the whole pattern again.
			var newCount = ++ControllerPatternPerformedCount;
			if (newCount >= controllerPatternLength)
			{
				ControllerPatternPerformedCount = 0;
				this.Perform();
			}
		}
		else
		{
			// Pressing an allowed action that is not the current target resets progress to zero.
			ControllerPatternPerformedCount = 0;
		}
		
		SetNextButtonEvent();
	}

	private void SetNextButtonEvent()
	{
		// The new target is written straight to _action, which the base listener would otherwise
		// use as a fixed action.
		_action = allowedButtonActions.TakeRandom();
		SetChanged();
	}

	protected override void Activate()
	{
		ControllerPatternPerformedCount = 0;
		// Unlike the base class, the delegate is added without an action name, so it receives
		// every just-pressed button and filters in PerformAction.
		if (Handling.HasFlag(HandlingEnum.ListenOnAction))
			player.AddInputEventDelegate(PerformAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed);
		
		if (Handling.HasFlag(HandlingEnum.Navigateable))
			selectablesNavigator.Register(this);
		
		SetNextButtonEvent();
	}

	protected override void DeActivate()
	{
		if (Handling.HasFlag(HandlingEnum.ListenOnAction))
			player.RemoveInputEventDelegate(PerformAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed);
		
		if (Handling.HasFlag(HandlingEnum.Navigateable))
			selectablesNavigator.Unregister(this);
	}
}
}
