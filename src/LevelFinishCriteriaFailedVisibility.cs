/*
 * In OnServiceChanged, shows itself when the bound finish criterion reports Impossible; while
 * nothing is bound, it passes invert to SetVisible instead.
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class LevelFinishCriteriaFailedVisibility : ZALVETIA.Essentials.Visibility<ZALVETIA.Essentials.IBinding<ILevelFinishCriteria>>
{
    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if(!Source.IsBound)
        {
            SetVisible(invert);
            return;
        }

        SetVisible(Source.Data.Impossible);
    }
}
