using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;

/// <summary>
/// selects the source decision slot and updates the character and waypoint bindings to match it
/// </summary>
public class CharacterWaypointSlotSelectorButton : CSButton<IBinding<WaypointDecisionSlot>, DecisionSlotRootBinding_Extended>
{

    protected override void OnClicked()
    {
        // The character and waypoint bindings follow the clicked slot before it is selected.
        Source2.SetImmediateUpdateCharacterAndWaypointBinding(Source.Data);
    }
}
