/*
 * Inspector tool for setting a state by hand. Ticking setState makes the next Update clear the
 * flag and then either restore the layer's previous state from its stack or set toSet, pushing the
 * old state if oldLayerToStack is on.
 */
using System.Collections;
using UnityEngine;

namespace ZALVETIA.Essentials.States
{
public class StateManager_SetStateDebug : InitializationBehaviour
{
	[SerializeField]
	private LayerState toSet;

	[SerializeField]
	private bool oldLayerToStack;

	[SerializeField]
	private bool fromStack;

	[SerializeField]
	private bool setState;

	[Injected]
	private StateManager stateManager;
	[SerializeField]
	private string stateManagerName;

	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(
						base.AwakeEx(),
						this.GetService(out stateManager, stateManagerName));
	}

	private void Update()
	{
		if (!setState)
			return;

		setState = false;

		if (fromStack)
			stateManager.SetFromStack(toSet.Layer);
		else
			stateManager.Set(toSet, oldLayerToStack);
	}
}
}
