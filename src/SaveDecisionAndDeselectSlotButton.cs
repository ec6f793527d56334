using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;

/// <summary>
/// Saves the chosen action to the selected decision slot and deselects the slot, unless the action is a shoot or throw action
/// </summary>
public class SaveDecisionAndDeselectSlotButton : CSButton<RootBinding<WaypointDecisionSlot>, IBinding<AWaypointAction>>
{
	protected override void OnClicked()
	{
		if (!this.Source.IsBound || !this.Source2.IsBound)
			return;

		// The action is read before saving, so the type check below uses the action that was
		// saved.
		var chosenAction = this.Source2.Data;

		SingletonInitializationBehaviour<DecisionHandler>.instance.SetWaypointDecision(this.Source.Data, chosenAction);

		// Shoot and throw actions keep the slot selected after saving.
		if (chosenAction is WaypointActionInteractable_Shoot || chosenAction is WaypointActionInteractable_Throw)
			return;

		this.Source.SetImmediate(null);
	}
}
