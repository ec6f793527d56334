/*
 * Links a Unity UI Selectable to Rewired input and to a navigator, depending on its handling
 * flags. While its focus stack is active, it can perform when its action is just pressed on player
 * 0. It can also register with a named IRewiredSelectablesNavigator, where being selected can
 * perform if autoPerformOnSelect is set. Optionally it keeps the element's interactability in step
 * with focus, object state and whether the controller map handler has disabled the action.
 * Subclasses supply the actual effect in _Perform.
 */
using System;
using System.Collections;
using ZALVETIA.Essentials;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
public class RewiredSelectable : InputFocusStackChecker
{
	/// <summary>
	/// Flags combine; for example, value 3 both listens on the action and joins navigation.
	/// </summary>
	[Flags]
	public enum HandlingEnum
	{
		ListenOnAction = 1 << 0,
		Navigateable = 1 << 1
	}
	
	[SerializeField] private HandlingEnum _handling = HandlingEnum.ListenOnAction;
	[SerializeField]
	[Tooltip("Set UI Components interactable = false when not performable - useful to prevent touch button press when not prevented in any other way")]
	private bool handleInteractability;
	[SerializeField] protected string _action;
	[SerializeField] protected bool autoPerformOnSelect;
	[SerializeField] private Transform focusObjectPositionOverride;
	[SerializeField] private int _autoSelectPriority;
	protected Player player;
	[Injected] protected IRewiredSelectablesNavigator selectablesNavigator;
	[SerializeField] private string selectablesNavigatorName;

	public event Action<RewiredSelectable> Perfomed;
	private bool interactableCheckRegistered;
	private InteractabilityHandler interactabilityHandler;
	
	protected void InvokePerformed()
	{
		Perfomed?.Invoke(this);
	}
	
	public HandlingEnum Handling => _handling;
	public string Action => _action;
	public int AutoSelectPriority => _autoSelectPriority;
	public Vector3 position => focusObjectPositionOverride != null ? focusObjectPositionOverride.position : transform.position;

	public UnityEngine.UI.Selectable Selectable { get; private set; }
	/// <summary>
	/// Performable also requires IsInteractable(). The variant below leaves that out because it
	/// decides interactability itself and would otherwise depend on its own result.
	/// </summary>
	public bool Performable => Active && Selectable != null && Selectable.gameObject.activeInHierarchy && Selectable.enabled && Selectable.IsInteractable();

	private bool PerformableWhenInteractable => Active && Selectable != null && Selectable.gameObject.activeInHierarchy && Selectable.enabled;
	
	protected bool Selected => selectablesNavigator?.SelectedSelectable == this;

	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();

		// Every selectable reads input from Rewired player 0.
		player = ReInput.players.GetPlayer(0);
		Selectable = GetComponent<UnityEngine.UI.Selectable>();

		// The navigator is fetched here only with the Navigateable flag, which matches the flag
		// checks before each later use.
		if (Handling.HasFlag(HandlingEnum.Navigateable))
			yield return GetService<IRewiredSelectablesNavigator>(out selectablesNavigator, selectablesNavigatorName);
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();
		
		if (handleInteractability)
		{
			// The handler instance is used without a check here. On disable, the unsubscribe first
			// checks that the handler still exists.
			SingletonInitializationBehaviour<RewiredControllerMapHandler>.instance.ControllerMapChanged += UpdateInteractableState;
			interactableCheckRegistered = true;
			UpdateInteractableState();
		}
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();

		if (interactableCheckRegistered)
		{
			interactableCheckRegistered = false;
			if (SingletonInitializationBehaviour<RewiredControllerMapHandler>.DoesSingletonInstanceExist(false))
				SingletonInitializationBehaviour<RewiredControllerMapHandler>.instance.ControllerMapChanged -= UpdateInteractableState;
		}
	}

	private void UpdateInteractableState()
	{
		// The InteractabilityHandler is looked up, or added, on first use and then cached.
		if (interactabilityHandler == null)
		{
			interactabilityHandler = GetComponent<InteractabilityHandler>();
			if (interactabilityHandler == null)
				interactabilityHandler = gameObject.AddComponent<InteractabilityHandler>();
		}
		
		// Interactable means performable apart from interactability and, for action listeners,
		// that the action is not disabled. For example, an active, enabled button whose Submit
		// action is disabled becomes non-interactable.
		interactabilityHandler.SetInteractable(this, 
			(PerformableWhenInteractable && 
			(!Handling.HasFlag(HandlingEnum.ListenOnAction) || SingletonInitializationBehaviour<RewiredControllerMapHandler>.instance.ActionEnabled(_action))));
	}

	internal void Select()
	{
		// Only navigable selectables that the navigator currently has selected auto-perform, and
		// only while performable.
		if (Handling.HasFlag(HandlingEnum.Navigateable) &&
			Selected && autoPerformOnSelect && Performable)
		{
			_Perform();
		}
	}

	protected override void Activate()
	{
		// Storing the activation frame lets Perform ignore input in the same frame the selectable
		// became active.
		activationFrame = Time.frameCount;
		
		if (Handling.HasFlag(HandlingEnum.ListenOnAction))
			player.AddInputEventDelegate(PerformAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, _action);
		
		if (Handling.HasFlag(HandlingEnum.Navigateable))
			selectablesNavigator.Register(this);

		if (handleInteractability)
		{
			UpdateInteractableState();
		}
	}

	protected override void DeActivate()
	{
		if (Handling.HasFlag(HandlingEnum.ListenOnAction))
			player.RemoveInputEventDelegate(PerformAction, UpdateLoopType.Update, _action);

		if (_handling.HasFlag(HandlingEnum.Navigateable))
			selectablesNavigator.Unregister(this);
		
		if (handleInteractability)
		{
			UpdateInteractableState();
		}
	}

	public virtual Vector2 HighlightSize => Vector2.zero;

	private void PerformAction(InputActionEventData obj)
	{
		if (!Handling.HasFlag(HandlingEnum.ListenOnAction)) 
			return;
		
		this.Perform();
	}

	private int activationFrame = -1;
	
	public void Perform()
	{
		// This same-frame guard covers action input and outside callers; Select calls _Perform
		// directly and skips it.
		if (activationFrame == Time.frameCount)
			return;
		
		_Perform();
	}

	/// <summary>
	/// Neither this nor Perform checks Performable, so overrides check it themselves, as
	/// RewiredButton and RewiredDropdown do.
	/// </summary>
	protected virtual void _Perform()
	{
	}
}
}
