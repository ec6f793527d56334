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
		base.OnServiceChanged();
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
		// The base's own state check is kept, since this call replaces its result. An empty list
		// adds nothing, since Exists returns false.
		interactabilityHandler.SetInteractable(this, !(disabledWhenStateSet && !setFromStack && Source.IsSet(layer, state)) && !disabledWhenInStates.Exists(x => Source.IsSet(x)));
	}
}
}
