/*
 * Button that sets a decision slot binding's data, with no added behaviour.
 */
using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;

public class SelectDecisionSlotButton : SetBindingDataButton<WaypointDecisionSlot>
{
}
