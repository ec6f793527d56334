/*
 * Ties visibility to Config_Essentials.DebugBuild, reapplied after the base handler on each
 * service change.
 */
namespace ZALVETIA.Essentials
{
    public class IsDebugBuildVisibility : Visibility
    {
        protected override void OnServiceChanged()
        {
            base.OnServiceChanged();
            
            SetVisible(Config_Essentials.DebugBuild, false);
        }
    }
}
