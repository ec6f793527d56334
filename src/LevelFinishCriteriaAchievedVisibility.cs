/*
 * In OnServiceChanged, shows itself once the bound finish criterion reports Achieved; while
 * nothing is bound, it passes invert to SetVisible instead.
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class LevelFinishCriteriaAchievedVisibility : ZALVETIA.Essentials.Visibility<ZALVETIA.Essentials.IBinding<ILevelFinishCriteria>>
{
    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if(!Source.IsBound)
        {
            SetVisible(invert);
            return;
        }

        SetVisible(Source.Data.Achieved);
    }
}
