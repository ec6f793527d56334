/*
 * Shows the entity when the bound action is the one selected in the bound decision slot; when
 * either binding is unbound, visibility is set to the invert value.
 */
using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;

public class SelectedWaypointActionVisibility : Visibility<IBinding<AWaypointAction>, IBinding<WaypointDecisionSlot>>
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

		this.SetVisible(this.Source2.Data.SelectedAction == this.Source.Data, false);
	}

	#endregion
}
