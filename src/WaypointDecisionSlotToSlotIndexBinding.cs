/*
 * Turns the bound decision slot into a displayed number: its index plus offset, 1 by default so
 * slot 0 shows 1, and 0 when nothing is bound.
 */
using ZALVETIA.Essentials;
using UnityEngine;
using GALDAVIA.TacticalMode;
public class WaypointDecisionSlotToSlotIndexBinding : BindingToBinding<WaypointDecisionSlot, int>
{
    [SerializeField]
    private int offset = 1;

    protected override int GetData(WaypointDecisionSlot source)
    {
        if (!Source.IsBound)
        {
            return 0;
        }
        return Source.Data.SlotIdx + offset;
    }
}
