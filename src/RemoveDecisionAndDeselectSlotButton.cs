using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;

/// <summary>
/// Removes a DecisionSlot and sets Source WaypointDecisionSlot binding to null
/// </summary>
public class RemoveDecisionAndDeselectSlotButton : CSButton<RootBinding<WaypointDecisionSlot>>
{
	protected override void OnClicked()
	{
		if (!this.Source.IsBound)
			return;

		// Saving a null action removes the decision from the slot.
		SingletonInitializationBehaviour<DecisionHandler>.instance.SetWaypointDecision(this.Source.Data, null);
		this.Source.SetImmediate(null);
	}
}
