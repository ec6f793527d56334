/*
 * A slot root binding that, when set through SetImmediateUpdateCharacterAndWaypointBinding, also
 * moves the selected character and waypoint bindings to the slot's own character and waypoint, so
 * all three stay in step.
 */
using System.Collections;
using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;

public class DecisionSlotRootBinding_Extended : DecisionSlotRootBinding
{
    [Injected] private RootBinding<Character> selectedCharacterBinding;
    [UnityEngine.SerializeField]
    private string selectedCharacterBidningName;

    [Injected] private RootBinding<Waypoint> selectedWaypointBinding;
    [UnityEngine.SerializeField]
    private string selectedWaypointBindingName;

	protected override IEnumerable AwakeEx()
	{
		// Base initialization finishes before the two extra bindings are resolved.
		yield return base.AwakeEx();

		yield return WaitAll(this.GetService<RootBinding<Character>>(out this.selectedCharacterBinding, this.selectedCharacterBidningName, false, true, false),
							this.GetService<RootBinding<Waypoint>>(out this.selectedWaypointBinding, this.selectedWaypointBindingName, false, true, false));
	}

    public void SetImmediateUpdateCharacterAndWaypointBinding(WaypointDecisionSlot data)
    {
		// A null slot clears only this binding; the character and waypoint keep their values.
		if (data != null)
		{
			this.selectedCharacterBinding.SetImmediate(data.CorrespondingCharacter);
			this.selectedWaypointBinding.SetImmediate(data.CorrespondingWaypoint);
		}

        this.SetImmediate(data);
    }
}
