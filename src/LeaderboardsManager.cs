/*
 * Sends resource highscores to GamersNetwork leaderboards whenever a level of a package is done,
 * and once at startup for all five packages. For each package the manager allows, it reports that
 * package's highscore to the package's board. It then reports the game-wide highscore to
 * LowestResourceOverall if that is allowed. The static subscription is removed on destroy.
 */
using System.Collections;
using ZALVETIA.Essentials;
using ZALVETIA.GamersNetwork;
using GALDAVIA.Levels;
using UnityEngine;

public class LeaderboardsManager : InitializationBehaviour
{
    public bool debugLog = false;

    private const string LowestResourceOverall = "LowestResourceOverall";
    private const string LowestResourceOverallE1 = "LowestResourceOverallE1";
    private const string LowestResourceOverallE2 = "LowestResourceOverallE2";
    private const string LowestResourceOverallE3 = "LowestResourceOverallE3";
    private const string LowestResourceOverallE4 = "LowestResourceOverallE4";
    private const string LowestResourceOverallE5 = "LowestResourceOverallE5";

    [Injected]
    private LevelsManager levelsManager;

    private event System.Action<int> LevelDoneAction = null;

    protected override IEnumerable AwakeEx()
    {
        // The handlers read levelsManager, so they are wired only after it has been obtained.
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(out levelsManager)
        );
        AddStatisticEventReports();
        // -1 sends every package's board, covering scores earned before this component started.
        ReportAllLeaderboards();
    }

    void ReportAllLeaderboards() {
        AddLevelDoneAction(-1);
    }

    private void AddStatisticEventReports()
    {
        LevelDoneAction = (package) =>
        {
            if (package == -1)
            {
                HandlePackageResourceReport(1);
                HandlePackageResourceReport(2);
                HandlePackageResourceReport(3);
                HandlePackageResourceReport(4);
                HandlePackageResourceReport(5);
            }
            else
            {
                HandlePackageResourceReport(package);
            }

            // The game-wide score is sent after every level done, not only when a package score
            // changed.
            if (levelsManager.GameHighscoreAllowed())
            {
                Report(LowestResourceOverall, levelsManager.GetGameResourcesHighscore());
            }
        };
        LevelsManager.LevelOfPackageDone += AddLevelDoneAction;
    }

    void HandlePackageResourceReport(int package) {
        // Packages that are not allowed a highscore are skipped, so no score is sent for them.
        if (levelsManager.PackageHighscoreAllowed(package)) {
            Report(GetLeaderboardIdOfPackage(package), levelsManager.GetPackageResourcesHighscore(package));
        }
    }

    string GetLeaderboardIdOfPackage(int package) 
    {
        switch(package)
        {
            case 1: return LowestResourceOverallE1;
            case 2: return LowestResourceOverallE2;
            case 3: return LowestResourceOverallE3;
            case 4: return LowestResourceOverallE4;
            case 5: return LowestResourceOverallE5;
            default: return "";
        }
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();        
        LevelsManager.LevelOfPackageDone -= AddLevelDoneAction;
    }
    void AddLevelDoneAction(int package) => LevelDoneAction?.Invoke(package);
    

    /// <summary>
    /// Sends the score immediately, with no queue and no comparison against a previous score.
    /// </summary>
    private void Report(string id, long score = 0)
    {
        GamersNetwork.ReportLeaderboardScore(id, score);
        if (debugLog)
        {
            Debug.Log($"[{nameof(LeaderboardsManager)}] Reported leaderboard {id.Quoted()} with score: {score.Quoted()} to GamersNetwork");
        }
    }
}
