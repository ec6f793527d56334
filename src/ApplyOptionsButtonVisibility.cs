/*
 * Shows this control only while the options view reports something to apply, rechecked on each
 * service change.
 */
using ZALVETIA.Essentials;

public class ApplyOptionsButtonVisibility : Visibility<OptionsViewCreator>
{
    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        SetVisible(Source.SomethingToApply());
    }
}
