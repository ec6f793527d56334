using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;
using UnityEngine;

/// <summary>
/// Shows the entity if the bound decision slot has a saved decision
/// </summary>
public class SlotDecisionSavedVisibility : Visibility<IBinding<WaypointDecisionSlot>>
{
	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		if (!this.Source.IsBound)
		{
			this.SetVisible(invert, false);
			return;
		}

		// Unbound follows invert; otherwise the entity is visible only while the slot holds a
		// saved decision.
		this.SetVisible(this.Source.Data.DecisionSaved, false);
	}
}
