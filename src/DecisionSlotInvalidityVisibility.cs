/*
 * Shows the entity only when the bound validity is one of the values in visibleOn, checked again
 * on every service change.
 */
using ZALVETIA.Essentials;
using System.Collections.Generic;
using static DecisionHandler;

public class DecisionSlotInvalidityVisibility : Visibility<IBinding<DecisionValidity>>
{
	[UnityEngine.SerializeField]
	private List<DecisionValidity> visibleOn;

	#region Methods

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		base.SetVisible(this.visibleOn.Contains(this.Source.Data), false);
	}

    #endregion
}
