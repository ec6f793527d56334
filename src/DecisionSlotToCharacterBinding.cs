/*
 * Maps a decision slot to its character, and yields null while the source is unbound.
 */
using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;

public class DecisionSlotToCharacterBinding : BindingToBinding<WaypointDecisionSlot, Character>
{
	protected override Character GetData(WaypointDecisionSlot source)
	{
		if (!this.Source.IsBound)
			return null;
		
		return this.Source.Data.CorrespondingCharacter;
	}
}
