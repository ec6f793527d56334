/*
 * Rebuilds the level entries under instantiationParent for the selected package each time its
 * services change. Each instantiated prefab is bound to its level. If the current selection is
 * null or not in the new list, the selection moves to the first unlocked level, or to null if none
 * is unlocked. Instantiation and the selection update both run inside Initializer.Lock().
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZALVETIA.Essentials;

public class LevelsListCreator : InitializationBehaviour
{
    #region serialized fields

    [SerializeField]
    private Transform instantiationParent = default;

    [SerializeField]
    private GameObject prefab = default;

    [Injected]
    private LevelsManager levelsManager;

    [Injected]
    private RootBinding<Level> selectedLevelBinding;

    [SerializeField]
    private string selectedLevelBindingName = default;

    #endregion

    #region protected methods

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll
        (
            base.AwakeEx(),
            GetService(out levelsManager),
            GetService(out selectedLevelBinding, selectedLevelBindingName, false, true, false)
        );
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        RecreateList();
    }

    #endregion

    #region private methods
    private void RecreateList()
    {
        // The old entries are destroyed immediately, not at the end of the frame, so they never
        // sit alongside the new ones under the parent.
        instantiationParent.DestroyChildrenImmediate();
        var levels = levelsManager.GetLevelsOfSelectedPackage();
        // Read before the rebuild so the old selection can be compared with the new package's
        // levels.
        var oldLevel = selectedLevelBinding.Data;
        // For example, level 4 of package 1 is selected and package 2 is chosen: level 4 is not in
        // the new list, so a new selection is made.
        bool selectLevel = oldLevel == null || !levels.Contains(oldLevel);
        Level firstUnlockedLevel = null;

        using (Initializer.Lock())
        {
            foreach (var level in levels)
            {
                // Entries are named by level number, for example "Level7"; the prefab must carry a
                // RootBinding<Level>.
                var obj = prefab.Instantiate(instantiationParent, name: $"Level{level.LevelNumber}");

                obj.GetComponent<RootBinding<Level>>().SetImmediate(level);

                if(selectLevel && firstUnlockedLevel == null && levelsManager.IsUnlocked(level))
                {
                    // Only the first unlocked level is kept; null if none is unlocked.
                    firstUnlockedLevel = level;
                }
            }

            if(selectLevel)
            {
                // Set after every entry exists, so entries listening to the selection can find
                // their match.
                selectedLevelBinding.SetImmediate(firstUnlockedLevel);
            }
        }
    }
    #endregion
}
