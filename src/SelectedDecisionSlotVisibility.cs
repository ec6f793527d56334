/*
 * Shows the entity when both bound slots are the same object; when either binding is unbound,
 * visibility is set to the invert value.
 */
using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;

public class SelectedDecisionSlotVisibility : Visibility<IBinding<WaypointDecisionSlot>, IBinding<WaypointDecisionSlot>>
{

	#region Methods

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		if (!this.Source.IsBound || !this.Source2.IsBound)
		{
			this.SetVisible(invert, false);
			return;
		}

		this.SetVisible(this.Source.Data == this.Source2.Data, false);
	}

	#endregion
}
