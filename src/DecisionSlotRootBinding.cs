/*
 * Root binding that holds the current WaypointDecisionSlot.
 */
using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;

public class DecisionSlotRootBinding : RootBinding<WaypointDecisionSlot>
{
}
