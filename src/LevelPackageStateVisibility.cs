/*
 * Looks up the state of the bound package number in LevelsManager and shows itself when that state
 * appears in visibleOn.
 */
using System.Collections.Generic;
using UnityEngine;
using ZALVETIA.Essentials;

public class LevelPackageStateVisibility : Visibility<IBinding<int>, LevelsManager>
{
    #region serialized fields

    [SerializeField]
    private List<LevelsManager.LevelPackageState> visibleOn = new List<LevelsManager.LevelPackageState>();

    #endregion

    #region protected methods

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        if (!Source.IsBound)
        {
            SetVisible(invert);
            return;
        }
        SetVisible(visibleOn.Contains(Source2.GetPackageState(Source.Data)));
    }

    #endregion
}
