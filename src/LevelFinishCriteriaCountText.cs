/*
 * Shows the bound criterion's AllCount. It shows "err" when unbound or when the criterion does not
 * implement ILevelFinishCriteriaWithCount.
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class LevelFinishCriteriaCountText : UIText<IBinding<ILevelFinishCriteria>>
{
    protected override string GetText()
    {
        if(!Source.IsBound || !(Source.Data is ILevelFinishCriteriaWithCount criteria))
        {
            return "err";
        }
        
        return criteria.AllCount.ToString();
    }
}
