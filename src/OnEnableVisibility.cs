/*
 * Sets itself visible on every service change, without calling the base handler.
 */
using ZALVETIA.Essentials;

public class OnEnableVisibility : Visibility
{
    protected override void OnServiceChanged()
    {
        SetVisible(true);
    }
}
