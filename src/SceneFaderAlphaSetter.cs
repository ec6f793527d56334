/*
 * Mirrors the scene fader's normalized fade value onto this object's CanvasGroup whenever the
 * fader reports a change.
 */
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.States;
using UnityEngine;
using UnityEngine.UI;

public class SceneFaderAlphaSetter : InitializationBehaviour
{
	[Injected] private SceneFader sceneFader;

	private CanvasGroup cGroup;

	protected override System.Collections.IEnumerable AwakeEx()
	{
		cGroup = GetComponent<CanvasGroup>();

		yield return InitializationBehaviour.WaitAll(base.AwakeEx(),
			base.GetService(out sceneFader));
	}

	private float FadeValue
	{
		set
		{
			cGroup.alpha = value;
			// Raycasts are blocked while the overlay is visible, value above 0.
			cGroup.blocksRaycasts = value > 0;
		}
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		// A fade halfway through gives 0.5, which becomes alpha 0.5.
		FadeValue = sceneFader.FadeValueNormalized;
	}
}
