using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVETIA.Essentials.States
{
/// <summary>
/// Adds extra disabling states on top of what the base StateButton checks. Being in any listed
/// state makes the button non-interactable.
/// </summary>
public class StateButton_AdditionalDisabledStates : StateButton
{
	[SerializeField]
	private List<LayerState> disabledWhenInStates = new List<LayerState>();

	protected override void OnServiceChanged()
	{
		// Gets or adds the handler lazily, because a service change can arrive before any handler
		// is assigned.
		if (interactabilityHandler == null)
		{
			interactabilityHandler = GetComponent<InteractabilityHandler>();
			if (interactabilityHandler == null)
			{
				interactabilityHandler = gameObject.AddComponent<InteractabilityHandler>();
			}
		}
		// An empty list never disables the button, since Exists returns false.
		interactabilityHandler.SetInteractable(this, !disabledWhenInStates.Exists(x => Source.IsSet(x)));
	}
}
}
