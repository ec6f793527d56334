/*
 * Shows an element only when the bound finish criteria report the bound physics entity as
 * achieved.
 */
using ZALVETIA.Essentials;

public class LevelFinishCriteriaSpecificEntityAchievedVisibility : Visibility<IBinding<IPhysicsEntity>, IBinding<ILevelFinishCriteria>>
{
   protected override void OnServiceChanged()
   {
      base.OnServiceChanged();
      // If either binding is unbound or the criteria can't track specific entities, visibility
      // follows the invert setting.
      if (!Source.IsBound || !Source2.IsBound || Source2.Data is not ILevelFinishCritariaWithSpecificEntities criteria)
      {
         SetVisible(invert, false);
      }
      else
      {
         SetVisible(criteria.EntityAchieved(Source.Data), false);
      }
   }
}
