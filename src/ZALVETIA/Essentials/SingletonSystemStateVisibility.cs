using System.Collections.Generic;
using UnityEngine;

namespace ZALVETIA.Essentials
{
	/// <summary>
	/// Shows or hides its target according to whether the source system's current State is listed
	/// in visibleOn, checked again on every service change.
	/// </summary>
	public class SingletonSystemStateVisibility : Visibility< ISingletonSystem >
	{
		[SerializeField]
		List< SystemState > visibleOn;

		protected override void OnServiceChanged()
		{
			base.OnServiceChanged();
			SetVisible( visibleOn.Contains( Source.State ), false );
		}
	}
}
