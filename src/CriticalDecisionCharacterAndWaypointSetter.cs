/*
 * Moves the selected character and waypoint bindings to the next outstanding decision that
 * DecisionHandler reports. This runs on every service change and on each state manager transition
 * into the configured tactic layer state. The handler is subscribed in OnEnableEx and removed in
 * OnDisableEx, so a disabled component receives no transitions. When nothing is outstanding, empty
 * bindings may be filled with defaults.
 */
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.States;
using ZALVETIA.Serializer;
using System.Collections;
using GALDAVIA.TacticalMode;
using UnityEngine;

/// <summary>
/// Binds the character and waypoint of the next outstanding decision, falling back to the first character and waypoint if none is outstanding
/// </summary>
public class CriticalDecisionCharacterAndWaypointSetter : InitializationBehaviour
{

	[SerializeField]
	private LayerState tacticMode;

	[Injected]
	private RootBinding<Character> selectedCharacterBinding;
	[SerializeField]
	private string selectedCharacterBindingName;

	[Injected]
	private RootBinding<Waypoint> selectedWaypointBinding;
	[SerializeField]
	private string selectedWaypointBindingName;

	[Injected]
	private StateManager stateManager;

	[Injected]
	private DecisionHandler decisionHandler;


	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), this.GetService<StateManager>(out this.stateManager),
											this.GetService<RootBinding<Character>>(out this.selectedCharacterBinding, this.selectedCharacterBindingName),
											this.GetService<RootBinding<Waypoint>>(out this.selectedWaypointBinding, this.selectedWaypointBindingName),
											this.GetService<DecisionHandler>(out this.decisionHandler));
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();

		this.stateManager.LayerStateChanged += StateManager_LayerStateChanged;
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();

		this.stateManager.LayerStateChanged -= StateManager_LayerStateChanged;
	}

	private void StateManager_LayerStateChanged(LayerStateTransition transition)
	{
		// Only a transition from any state into tacticMode counts; all other transitions are
		// ignored.
		if (transition != LayerStateTransition.FromAnyToSpecific(this.tacticMode))
			return;

		SetNextCriticalDecision();
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		SetNextCriticalDecision();
	}

	#region Helpers

	public void SetNextCriticalDecision()
	{
		// With no level characters there is nothing to select, and the fallback below would index
		// an empty list.
		if(SingletonInitializationBehaviour<CharacterRegistry>.instance.LevelCharacters.Count == 0)
            return;

        DecisionHandler.OutstandingDecisionData outstandingDecData = this.decisionHandler.GetNextOutstandingDecisionData();

		if (!outstandingDecData.valid)
		{
            // The fallback fills only bindings that are unbound or hold null: with the first level
            // character, and with the first Waypoint found under the deserialization root object.
            if (this.alwaysSetCharacterAndWaypoint)
            {
                if (!this.selectedCharacterBinding.IsBound || this.selectedCharacterBinding.Data == null)
                    this.selectedCharacterBinding.SetImmediate(SingletonInitializationBehaviour<CharacterRegistry>.instance.LevelCharacters[0]);

                if (!this.selectedWaypointBinding.IsBound || this.selectedWaypointBinding.Data == null)
                    this.selectedWaypointBinding.SetImmediate(CSSceneSerialization.GetDeserializationRootObject().GetComponentInChildren<Waypoint>());
            }

            return;
		}

		this.selectedCharacterBinding.SetImmediate(outstandingDecData.character);
		this.selectedWaypointBinding.SetImmediate(outstandingDecData.waypoint);
	}

	/// <summary>
	/// When false, a missing outstanding decision leaves both bindings untouched.
	/// </summary>
	[SerializeField]
	bool alwaysSetCharacterAndWaypoint = true;


	#endregion
}
