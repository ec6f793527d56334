/*
 * Button whose click calls CancelOptions, raising the options manager's cancel event for the
 * subscribed option entries.
 */
using System.Collections;
using ZALVETIA.Essentials;

public class CancelOptionsButton : CSButton
{
    private OptionsManager optionsManager;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out optionsManager));
    }

    protected override void OnClicked()
    {
        optionsManager.CancelOptions();
    }
}
