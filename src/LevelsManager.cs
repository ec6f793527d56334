using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using ZALVETIA.Essentials;

/// <summary>
/// The game's levels in packages of LevelsPerPackage (level n is in package (n - 1) / LevelsPerPackage + 1)
/// and the player's progress: the best result of each succeeded level and the packages unlocked.
/// Levels are played in order: a level is unlocked when its package is unlocked and the level before
/// it is succeeded. Package 1 is always unlocked; a later package can be unlocked once every level of
/// the package before it is succeeded. The highscores (the fewest resources) of a package or of the
/// game are allowed only when all their levels are succeeded. The progress is kept by LevelsProfile.
/// </summary>
public class LevelsManager : InitializationBehaviour
{
    #region nested types

    public enum LevelPackageState
    {
        Locked,
        Unlockable,
        Unlocked
    }

    /// <summary>
    /// The best result of a succeeded level.
    /// </summary>
    [Serializable]
    public class LevelResult
    {
        public int levelNumber;
        public long resources;
        public bool badge;
        public int uniqueKills;
    }

    #endregion

    #region serialized fields

    [SerializeField]
    private List<Level> levels = new List<Level>();

    [SerializeField]
    private int levelsPerPackage = 8;

    [Injected]
    private IBinding<int> selectedPackageBinding;

    [SerializeField]
    private string selectedPackageBindingName = default;

    #endregion

    #region private fields

    private readonly List<LevelResult> results = new List<LevelResult>();

    private readonly List<int> unlockedPackages = new List<int>();

    #endregion

    #region events

    /// <summary>
    /// Raised with the package of a level that was succeeded.
    /// </summary>
    public static event Action<int> LevelOfPackageDone;

    #endregion

    #region properties

    public int LevelsPerPackage => levelsPerPackage;

    public int HighestSucceededLevel => results.Count == 0 ? 0 : results.Max(x => x.levelNumber);

    /// <summary>
    /// The stored progress, for LevelsProfile.
    /// </summary>
    public IList<LevelResult> Results => results;

    public IList<int> UnlockedPackages => unlockedPackages;

    #endregion

    #region protected methods

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll
        (
            base.AwakeEx(),
            GetService(out selectedPackageBinding, selectedPackageBindingName)
        );
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        // Another package selected: the levels of the selected package changed.
        SetChanged();
    }

    #endregion

    #region public methods

    public List<Level> GetLevelsOfSelectedPackage() => GetLevelsOfPackage(selectedPackageBinding.Data).ToList();

    public bool IsUnlocked(Level level)
    {
        return GetPackageState(GetPackage(level)) == LevelPackageState.Unlocked && level.LevelNumber <= HighestSucceededLevel + 1;
    }

    /// <summary>
    /// "package-number in package", e.g. "2-3" for level 11 with 8 levels a package.
    /// </summary>
    public string GetLevelNumberPackageFormatted(Level level)
    {
        return $"{GetPackage(level)}-{(level.LevelNumber - 1) % levelsPerPackage + 1}";
    }

    public LevelPackageState GetPackageState(int package)
    {
        if (package == 1 || unlockedPackages.Contains(package))
        {
            return LevelPackageState.Unlocked;
        }
        return IsPackageSucceeded(package - 1) ? LevelPackageState.Unlockable : LevelPackageState.Locked;
    }

    /// <summary>
    /// Unlocks an unlockable package; a locked one stays locked.
    /// </summary>
    public void UnlockPackage(int package)
    {
        if (GetPackageState(package) != LevelPackageState.Unlockable)
        {
            return;
        }
        unlockedPackages.Add(package);
        SetChanged();
    }

    /// <summary>
    /// Takes a succeeded level's result: the fewest resources, a badge and the most unique kills of
    /// all its runs are kept.
    /// </summary>
    public void LevelSucceeded(Level level, long resources, bool badge, int uniqueKills)
    {
        var result = GetResult(level.LevelNumber);
        if (result == null)
        {
            results.Add(new LevelResult { levelNumber = level.LevelNumber, resources = resources, badge = badge, uniqueKills = uniqueKills });
        }
        else
        {
            result.resources = Math.Min(result.resources, resources);
            result.badge |= badge;
            result.uniqueKills = Mathf.Max(result.uniqueKills, uniqueKills);
        }
        SetChanged();
        LevelOfPackageDone?.Invoke(GetPackage(level));
    }

    /// <summary>
    /// Puts back a stored progress (LevelsProfile on load).
    /// </summary>
    public void SetProgress(IEnumerable<LevelResult> storedResults, IEnumerable<int> storedUnlockedPackages)
    {
        results.Clear();
        results.AddRange(storedResults);
        unlockedPackages.Clear();
        unlockedPackages.AddRange(storedUnlockedPackages);
        SetChanged();
    }

    public Task<int> GetLevelsOfPackageWithBadgeAmount(int package)
    {
        return Task.FromResult(GetLevelsOfPackage(package).Count(x => GetResult(x.LevelNumber)?.badge == true));
    }

    /// <summary>
    /// The unique kills of all levels, each level counted with its best run.
    /// </summary>
    public int GetGameUniqueKills() => results.Sum(x => x.uniqueKills);

    public bool PackageHighscoreAllowed(int package) => IsPackageSucceeded(package);

    public long GetPackageResourcesHighscore(int package) => GetLevelsOfPackage(package).Sum(x => GetResult(x.LevelNumber)?.resources ?? 0);

    public bool GameHighscoreAllowed() => levels.Count > 0 && levels.All(x => GetResult(x.LevelNumber) != null);

    public long GetGameResourcesHighscore() => results.Sum(x => x.resources);

    #endregion

    #region private methods

    private int GetPackage(Level level) => (level.LevelNumber - 1) / levelsPerPackage + 1;

    private IEnumerable<Level> GetLevelsOfPackage(int package) => levels.Where(x => GetPackage(x) == package);

    private LevelResult GetResult(int levelNumber) => results.FirstOrDefault(x => x.levelNumber == levelNumber);

    private bool IsPackageSucceeded(int package)
    {
        var packageLevels = GetLevelsOfPackage(package).ToList();
        return packageLevels.Count > 0 && packageLevels.All(x => GetResult(x.LevelNumber) != null);
    }

    #endregion
}
