using ZALVETIA.Essentials;
using ZALVETIA.Essentials.States;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Publishes a "SceneFader" state to the StateManager: "Fading" while any fade is visible, and
/// empty otherwise.
/// </summary>
public class SceneFaderLayerSetter : InitializationBehaviour
{
	[Injected] private SceneFader sceneFader;
	[Injected] private StateManager stateManager;

	protected override System.Collections.IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(base.AwakeEx(),
			base.GetService(out sceneFader),
			base.GetService(out stateManager, null, false, true, false));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		// The StateManager is requested with extra options and may be missing. In that case
		// nothing is published.
		if (stateManager == null)
		{
			return;
		}

		// Any partial fade, even 0.01, counts as fading.
		if(sceneFader.FadeValueNormalized > 0)
		{
			stateManager.Set("SceneFader", "Fading", false);
		}else
		{
			stateManager.Set("SceneFader", "", false);
		}
	}
}
