/*
 * Visibility follows the bound boolean's value directly on every change.
 */
using ZALVETIA.Essentials;

public class BoolBindingVisibility : Visibility<IBinding<bool>>
{
    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        SetVisible(Source.Data);
    }
}
