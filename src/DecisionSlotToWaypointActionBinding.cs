/*
 * Maps a decision slot to the action currently selected in it.
 */
using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;

public class DecisionSlotToWaypointActionBinding : BindingToBinding<WaypointDecisionSlot, AWaypointAction>
{
	protected override AWaypointAction GetData(WaypointDecisionSlot source)
	{
		return source.SelectedAction;
	}
}
