using ZALVETIA.Essentials;
using System.Linq;
using GALDAVIA.TacticalMode;
using UnityEngine;

/// <summary>
/// Shows the entity if any decision slot of the bound character at the bound waypoint is handled, saved or required
/// </summary>
public class ShowWaypointSlotsPreviewVisibility : Visibility<IBinding<Character>, IBinding<Waypoint>, DecisionHandler>
{
	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		if (!this.Source.IsBound || !this.Source2.IsBound)
		{
			this.SetVisible(invert, false);
			return;
		}

		var currentCharWaypointSlots = this.Source3.GetCharacterWaypointSlots(this.Source.Data, this.Source2.Data);
		// An empty slot list means the entity is hidden.
		this.SetVisible(currentCharWaypointSlots.Any(x => x.Handeled || x.DecisionSaved || this.Source3.IsRequiredSlot(x)), false);
	}
}
