/*
 * In OnServiceChanged, is visible exactly while the vehicle reports its engine destroyed.
 */
using GALDAVIA.Entities.Vehicle;

public class IsEngineDestroyedVisibility : ZALVETIA.Essentials.Visibility<Vehicle>
{
    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        SetVisible(Source.IsEngineDestroyed);
    }
}
