/*
 * Button whose click calls SaveOptions, raising the options manager's apply event so entries with
 * pending edits write them.
 */
using System.Collections;
using ZALVETIA.Essentials;

public class ApplyOptionsButton : CSButton
{
    private OptionsManager optionsManager;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService<OptionsManager>(out optionsManager));
    }

    protected override void OnClicked()
    {
        optionsManager.SaveOptions();
    }
}
