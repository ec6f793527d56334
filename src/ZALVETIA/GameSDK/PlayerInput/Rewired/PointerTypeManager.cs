using System;
using ZALVETIA.Essentials;
using Rewired;
using UnityEngine;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
/// <summary>
/// Tells whether the last input came from the mouse or from a controller: any action of Rewired
/// player 0 means controller, a mouse move means mouse.
/// </summary>
public class PointerTypeManager : SingletonInitializationBehaviour<PointerTypeManager>
{
	public enum PointerType
	{
		MOUSE,
		CONTROLLER
	}

	[SerializeField] private PointerType lastPointerType = PointerType.MOUSE;

	private Player player;
	private Vector3 lastMousePosition;

	public PointerType LastPointerType
	{
		get => lastPointerType;
		private set
		{
			if (lastPointerType == value)
				return;

			lastPointerType = value;
			OnInputTypeChanged?.Invoke();
		}
	}

	/// <summary>
	/// Raised when LastPointerType changes.
	/// </summary>
	public event Action OnInputTypeChanged;

	protected override void OnEnableEx()
	{
		base.OnEnableEx();

		lastMousePosition = Input.mousePosition;
		if (!ReInput.isReady)
			return;

		player = ReInput.players.GetPlayer(0);
		player.AddInputEventDelegate(ControllerInput, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed);
		player.AddInputEventDelegate(ControllerInput, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive);
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();

		if (player == null)
			return;

		player.RemoveInputEventDelegate(ControllerInput, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed);
		player.RemoveInputEventDelegate(ControllerInput, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive);
		player = null;
	}

	private void ControllerInput(InputActionEventData obj)
	{
		// The frame an axis returns to rest is no new controller input.
		if (obj.GetAxis() != 0f)
			LastPointerType = PointerType.CONTROLLER;
	}

	private void Update()
	{
		if (Input.mousePosition == lastMousePosition)
			return;

		lastMousePosition = Input.mousePosition;
		LastPointerType = PointerType.MOUSE;
	}
}
}
