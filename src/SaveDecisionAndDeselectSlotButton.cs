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
		var dataBak = this.Source2.Data;

		SingletonInitializationBehaviour<DecisionHandler>.instance.SetWaypointDecision(this.Source.Data, dataBak);

		// Shoot and throw actions keep the slot selected after saving.
		if (dataBak is WaypointActionInteractable_Shoot || dataBak is WaypointActionInteractable_Throw)
			return;

		this.Source.SetImmediate(null);
	}
}
