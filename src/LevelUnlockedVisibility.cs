/*
 * In OnServiceChanged, shows itself when LevelsManager reports the bound level as unlocked; while
 * nothing is bound, it passes invert to SetVisible instead.
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class LevelUnlockedVisibility : Visibility<IBinding<Level>, LevelsManager>
{
    #region protected methods

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if(!Source.IsBound)
        {
            SetVisible(invert);
            return;
        }

        SetVisible(Source2.IsUnlocked(Source.Data));
    }

    #endregion
}
