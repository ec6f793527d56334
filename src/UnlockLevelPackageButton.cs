/*
 * On click, asks LevelsManager to unlock the package whose number the bound int holds.
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class UnlockLevelPackageButton : CSButton<IBinding<int>, LevelsManager>
{
    #region protected methods

    protected override void OnClicked()
    {
        Source2.UnlockPackage(Source.Data);
    }

    #endregion
}
