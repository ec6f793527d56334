/*
 * Keeps every Rewired player's controller maps in line with one active mapping category and a set
 * of disabled action names. Static SetControllerMaps stores a requested category until the
 * singleton exists, and awake then applies it. Awake also picks the Switch layout rule set on that
 * platform. A newly connected joystick re-applies the category. Disabling an action by name turns
 * off its element maps across all players, and this is re-applied after each category switch.
 * ControllerMapChanged tells listeners about changes, and a cheat GUI section lists the disabled
 * names.
 */
using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;
using Rewired;
using UnityEngine;
using Cursor = ZALVETIA.Essentials.CheatGui.Cursor;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
public class RewiredControllerMapHandler : SingletonInitializationBehaviour<RewiredControllerMapHandler>
{
	public event System.Action ControllerMapChanged;

	/// <summary>
	/// Action names kept off. They are stored so they can be re-applied after a category switch
	/// enables maps wholesale.
	/// </summary>
	private List<string> disabledActionMaps = new List<string>();
		
	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();
		
		ReInput.ControllerConnectedEvent += OnControllerConnected;

		var platform = PlatformHelper.GetPlatform();
		if (platform == PlatformHelper.Platform.Switch)
			ApplyLayoutRuleset("SwitchRules");

		// Applies a category requested through SetControllerMaps before this instance existed.
		if (!string.IsNullOrEmpty(activeMappingCategory))
			UpdateControllerMapCategories(activeMappingCategory);
	}

	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();
		
		ReInput.ControllerConnectedEvent -= OnControllerConnected;

		// An empty category turns off every player's maps before the handler goes away, provided
		// Rewired is still ready.
		UpdateControllerMapCategories("");
	}

	void OnControllerConnected(ControllerStatusChangedEventArgs args)
	{
		Debug.Log($"[RewiredControllerMapHandler] New Controller connected: {args.controllerType} - {args.controllerId}");
		// Only joystick connections re-apply the stored category, so the new device's maps follow
		// it too.
		if (args.controllerType != ControllerType.Joystick)
			return;

		UpdateControllerMapCategories(activeMappingCategory);
	}

	void ApplyLayoutRuleset(string ruleSetTag)
	{
		Debug.Log("[RewiredControllerMapHandler] Activating Ruleset for all players: " + ruleSetTag);
		for (int i = 0; i < ReInput.players.playerCount; i++)
		{
			var player = ReInput.players.Players[i];
			// Only rule sets whose tag matches stay enabled; all others are switched off before
			// Apply.
			player.controllers.maps.layoutManager.ruleSets.ForEach(x => x.enabled = x.tag == ruleSetTag);
			player.controllers.maps.layoutManager.Apply();
		}
	}

	public void DisableActionMap(string actionName)
	{
		// When AddDistinct returns false, nothing else happens and no maps are walked.
		if (!disabledActionMaps.AddDistinct(actionName))
			return;

		foreach (var player in ReInput.players.AllPlayers)
		foreach (var map in player.controllers.maps.GetAllMaps())
		foreach (var actionMap in map.AllMaps)
		{
			// Matching is by action name, so every element map bound to that action, in any map of
			// any player, is switched off.
			if (ReInput.mapping.GetAction(actionMap.actionId).name == actionName)
				actionMap.enabled = false;
		}
	}

	public void EnableActionMap(string actionName)
	{
		// Names that were never disabled return early and leave the maps untouched.
		if (!disabledActionMaps.Contains(actionName))
			return;

		disabledActionMaps.Remove(actionName);

		foreach (var player in ReInput.players.AllPlayers)
		foreach (var map in player.controllers.maps.GetAllMaps())
		foreach (var actionMap in map.AllMaps)
		{
			if (ReInput.mapping.GetAction(actionMap.actionId).name == actionName)
				actionMap.enabled = true;
		}
	}

	public void EnableAllAction()
	{
		foreach (var player in ReInput.players.AllPlayers)
		foreach (var map in player.controllers.maps.GetAllMaps())
		foreach (var actionMap in map.AllMaps)
		{
			// Only element maps of listed actions are re-enabled, and then the list is emptied.
			if (disabledActionMaps.Contains(ReInput.mapping.GetAction(actionMap.actionId).name))
				actionMap.enabled = true;
		}

		disabledActionMaps.Clear();
	}

	public bool ActionEnabled(string actionName)
	{
		return !disabledActionMaps.Contains(actionName);
	}

	public void RaiseChangedEvent()
	{
		ControllerMapChanged?.Invoke();
	}

	/// <summary>
	/// Static, so a category requested before the singleton exists is kept. Null means nothing has
	/// been requested yet.
	/// </summary>
	private static string activeMappingCategory = null;

	public static void SetControllerMaps(string category)
	{
		// A repeat request for the stored category is ignored, but while nothing is stored every
		// call goes through.
		if (activeMappingCategory != null && activeMappingCategory == category)
			return;

		if (DoesSingletonInstanceExist(false))
			instance.UpdateControllerMapCategories(category);
		else
			activeMappingCategory = category;
	}
		
	[SerializeField] private bool logUpdateControllerMap;

	void UpdateControllerMapCategories(string category)
	{
		if (logUpdateControllerMap)
			Debug.LogFormat("[RewiredControllerMapHandler] Setting all players controller maps categories to {0}", category.Quoted());

		// The category is stored before the readiness check, so it is kept even when Rewired is
		// not ready and no maps or events change.
		activeMappingCategory = category;

		if (!ReInput.isReady)
			return;

		foreach (var player in ReInput.players.AllPlayers)
		{
			// All maps go off first, so only the new category's maps end up on. An empty or
			// whitespace category leaves everything off.
			player.controllers.maps.SetAllMapsEnabled(false);
			if (!string.IsNullOrWhiteSpace(category))
			{
				player.controllers.maps.SetMapsEnabled(true, category);

				// Disabled action names are applied again to the freshly enabled maps, so they
				// stay off across category switches.
				if (disabledActionMaps.Count != 0)
				{
					foreach (var map in player.controllers.maps.GetAllMaps())
					foreach (var actionMap in map.AllMaps)
					{
						if (disabledActionMaps.Contains(ReInput.mapping.GetAction(actionMap.actionId).name))
							actionMap.enabled = false;
					}
				}
			}
		}

		// Raised on every update that gets past the readiness check, including one with an empty
		// category.
		ControllerMapChanged?.Invoke();
		
		if (logUpdateControllerMap)
			Debug.LogFormat("[RewiredControllerMapHandler] Finished Setting all players controller maps categories to {0}", category.Quoted());
	}
	
	/// <summary>
	/// Cheat GUI section: a header with the count, then one line per disabled action name, indented
	/// by 20 pixels.
	/// </summary>
	[CheatGuiCustomContent]
	private Cursor DrawDisabledActionMaps(Cursor cursor)
	{
		var rect = cursor.Allocate(CheatGui.lineHeight);
		GUI.Label(rect, $"-----Disabled ActionMaps: ({disabledActionMaps.Count}):");
		
		for (int i = 0; i < disabledActionMaps.Count; i++)
		{
			rect = cursor.Allocate(CheatGui.lineHeight);
			rect.x += 20;
			rect.width -= 20;
			GUI.Label(rect, disabledActionMaps[i]);
		}

		return cursor;
	}
}
}
