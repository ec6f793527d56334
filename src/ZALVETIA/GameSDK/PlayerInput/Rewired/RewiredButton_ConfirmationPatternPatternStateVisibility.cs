/*
 * Shows its object only while the linked confirmation button's press count equals
 * onPerformedCount, re-checked on every service change. For example, with value 1 it shows after
 * the first correct press.
 */
using System.Collections;
using ZALVETIA.Essentials;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
public class RewiredButton_ConfirmationPatternPatternStateVisibility : Visibility
{
	public int onPerformedCount;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService<RewiredButton_ConfirmationPattern>(out rewiredButtonConfirmationPattern, null, false, true, true));
	}

	RewiredButton_ConfirmationPattern rewiredButtonConfirmationPattern;

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		SetVisible(rewiredButtonConfirmationPattern.ControllerPatternPerformedCount == onPerformedCount, false);
	}
}
}
