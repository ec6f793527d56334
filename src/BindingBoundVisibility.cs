/*
 * Shows the object exactly while the injected binding is bound.
 */
using ZALVETIA.Essentials;

public class BindingBoundVisibility : Visibility<IBinding>
{
    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        SetVisible(Source.IsBound);
    }
}
