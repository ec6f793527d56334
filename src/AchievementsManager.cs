/*
 * Tracks progress toward network achievements and sends it to GamersNetwork. Once its services are
 * ready, it builds private event chains that compute progress for chapters, badges, unique kills
 * and the first kill. It hooks those chains to static game events and runs each one once to sync
 * the current state. Report sends complete progress at once but holds partial progress in
 * reportActions. That queue is flushed only while the MainMenu scene is active, or when the active
 * scene changes to MainMenu or Level. The static subscriptions are removed on destroy.
 */
using ZALVETIA.Essentials;
using ZALVETIA.GamersNetwork;
using GALDAVIA.Levels;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class AchievementsManager : InitializationBehaviour
{
    public bool debugLog = false;

    private const string ChapterOneAccomplished = "ChapterOneAccomplished";
    private const string ChapterTwoAccomplished = "ChapterTwoAccomplished";
    private const string ChapterThreeAccomplished = "ChapterThreeAccomplished";
    private const string ChapterFourAccomplished = "ChapterFourAccomplished";
    private const string ChapterFiveAccomplished = "ChapterFiveAccomplished";

    private const string ChapterOneAllResourceBadges = "ChapterOneAllResourceBadges";
    private const string ChapterTwoAllResourceBadges = "ChapterTwoAllResourceBadges";
    private const string ChapterThreeAllResourceBadges = "ChapterThreeAllResourceBadges";
    private const string ChapterFourAllResourceBadges = "ChapterFourAllResourceBadges";
    private const string ChapterFiveAllResourceBadges = "ChapterFiveAllResourceBadges";

    private const string UniqueEnemiesKilled1 = "UniqueEnemiesKilled1";
    private const string UniqueEnemiesKilled2 = "UniqueEnemiesKilled2";

    private const string FirstEnemyKilled = "FirstEnemyKilled";


    /// <summary>
    /// Highest succeeded level that completes each chapter. The chapters are 8 levels apart, and
    /// the chapter progress formulas divide by ChapterOneAccomplishedLevel as the length of one
    /// chapter.
    /// </summary>
    public const int ChapterOneAccomplishedLevel = 8;
    public const int ChapterTwoAccomplishedLevel = 16;
    public const int ChapterThreeAccomplishedLevel = 24;
    public const int ChapterFourAccomplishedLevel = 32;
    public const int ChapterFiveAccomplishedLevel = 40;

    /// <summary>
    /// Unique kill counts at which the two unique-kill achievements are complete; progress is the
    /// unique kills divided by these.
    /// </summary>
    public const int UniqueEnemiesKilled1Threshold = 100;
    public const int UniqueEnemiesKilled2Threshold = 400;

    [Injected]
    private LevelsManager levelsManager;
    [Injected]
    private StatisticsManager statisticsManager;

    /// <summary>
    /// Pending partial report for one achievement; action sends the latest queued progress when the
    /// queue is flushed.
    /// </summary>
    private struct AchievementReportAction
    {
        public string achievementId;
        public System.Action action;
    }
    /// <summary>
    /// Queue of partial reports with at most one entry per achievement id, because Report replaces
    /// an existing entry instead of adding a second.
    /// </summary>
    private System.Collections.Generic.List<AchievementReportAction> reportActions = new System.Collections.Generic.List<AchievementReportAction>();

    private event System.Action ChapterAccomplishedAction = null;
    private event System.Action<int> LevelDoneAction = null;
    private event System.Action KillsAccomplishedAction = null;


    protected override System.Collections.IEnumerable AwakeEx()
    {
        // Waits for both managers and for GamersNetwork before wiring handlers, since every
        // handler reads levelsManager or statisticsManager and Report queries GamersNetwork.
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(out levelsManager),
            GetService(out statisticsManager),
            WaitForServiceAlive<GamersNetwork>()
        );

        AddStatisticEventReports();
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        // Runs every chain once so progress earned before this component started is sent; -1 makes
        // the badge handler check all five packages.
        ReportAllAchievements();
    }

    void ReportAllAchievements() {
        AddChapterAccomplishedAction();
        AddLevelDoneAction(-1);
        AddKillsAccomplishedAction();
    }

    private void AddStatisticEventReports()
    {
        // Each chapter handler maps the highest succeeded level onto its own 8-level window. For
        // example, highest 12 gives chapter one 1.5 (sent as complete), chapter two 0.5 (queued)
        // and chapter three -0.5, which ReportNow clamps to 0.
        ChapterAccomplishedAction = () => Report(ChapterOneAccomplished, (levelsManager.HighestSucceededLevel) / (float)ChapterOneAccomplishedLevel);
        ChapterAccomplishedAction += () => Report(ChapterTwoAccomplished, (levelsManager.HighestSucceededLevel - ChapterOneAccomplishedLevel) / (float)ChapterOneAccomplishedLevel);
        ChapterAccomplishedAction += () => Report(ChapterThreeAccomplished, (levelsManager.HighestSucceededLevel - ChapterTwoAccomplishedLevel) / (float)ChapterOneAccomplishedLevel);
        ChapterAccomplishedAction += () => Report(ChapterFourAccomplished, (levelsManager.HighestSucceededLevel - ChapterThreeAccomplishedLevel) / (float)ChapterOneAccomplishedLevel);
        ChapterAccomplishedAction += () => Report(ChapterFiveAccomplished, (levelsManager.HighestSucceededLevel - ChapterFourAccomplishedLevel) / (float)ChapterOneAccomplishedLevel);

        // This is an async lambda, so the delegate call returns at its first await that does not
        // complete at once, and the unique-kill handler added below may report first. Progress is
        // the awaited count divided by LevelsPerPackage; a count of 6 with LevelsPerPackage 8
        // gives 0.75 and is queued.
        LevelDoneAction = async (int package) =>
        {
            switch (package)
            {
                case 1:
                    package = await levelsManager.GetLevelsOfPackageWithBadgeAmount(1);
                    Report(ChapterOneAllResourceBadges, (float)package / levelsManager.LevelsPerPackage); break;
                case 2:
                    package = await levelsManager.GetLevelsOfPackageWithBadgeAmount(2);
                    Report(ChapterTwoAllResourceBadges, (float)package / levelsManager.LevelsPerPackage); break;
                case 3:
                    package = await levelsManager.GetLevelsOfPackageWithBadgeAmount(3);
                    Report(ChapterThreeAllResourceBadges, (float)package / levelsManager.LevelsPerPackage); break;
                case 4:
                    package = await levelsManager.GetLevelsOfPackageWithBadgeAmount(4);
                    Report(ChapterFourAllResourceBadges, (float)package / levelsManager.LevelsPerPackage); break;
                case 5:
                    package = await levelsManager.GetLevelsOfPackageWithBadgeAmount(5);
                    Report(ChapterFiveAllResourceBadges, (float)package / levelsManager.LevelsPerPackage); break;
                // -1 checks all five packages in order, as the initial sync does.
                case -1:
                    package = await levelsManager.GetLevelsOfPackageWithBadgeAmount(1);
                    Report(ChapterOneAllResourceBadges, (float)package / levelsManager.LevelsPerPackage);
                    package = await levelsManager.GetLevelsOfPackageWithBadgeAmount(2);
                    Report(ChapterTwoAllResourceBadges, (float)package / levelsManager.LevelsPerPackage);
                    package = await levelsManager.GetLevelsOfPackageWithBadgeAmount(3);
                    Report(ChapterThreeAllResourceBadges, (float)package / levelsManager.LevelsPerPackage);
                    package = await levelsManager.GetLevelsOfPackageWithBadgeAmount(4);
                    Report(ChapterFourAllResourceBadges, (float)package / levelsManager.LevelsPerPackage);
                    package = await levelsManager.GetLevelsOfPackageWithBadgeAmount(5);
                    Report(ChapterFiveAllResourceBadges, (float)package / levelsManager.LevelsPerPackage); break;
            }
        };
        // Unique kill progress is sent for both thresholds on every level done. For example, 150
        // unique kills gives 1.5 (complete) and 0.375 (queued).
        LevelDoneAction += (_) =>
        {
            int unique = levelsManager.GetGameUniqueKills();
            Report(UniqueEnemiesKilled1, unique / (float)UniqueEnemiesKilled1Threshold);
            Report(UniqueEnemiesKilled2, unique / (float)UniqueEnemiesKilled2Threshold);
        };

        // Sends 1 once any enemy has been killed; 0 is only queued, because Report treats progress
        // below 1 as partial.
        KillsAccomplishedAction = () => Report(FirstEnemyKilled, statisticsManager.TotalEnemyKills > 0 ? 1 : 0);

        // Static events outlive this component, so the same handlers are removed in OnDestroyEx.
        LevelsProfile.HighestSucceededLevelChanged += AddChapterAccomplishedAction;
        LevelsManager.LevelOfPackageDone += AddLevelDoneAction;
        StatisticsProfile.KillsChanged += AddKillsAccomplishedAction;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        LevelsProfile.HighestSucceededLevelChanged -= AddChapterAccomplishedAction;
        LevelsManager.LevelOfPackageDone -= AddLevelDoneAction;
        StatisticsProfile.KillsChanged -= AddKillsAccomplishedAction;
        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
    }
    void AddChapterAccomplishedAction() => ChapterAccomplishedAction?.Invoke();
    void AddLevelDoneAction(int package) => LevelDoneAction?.Invoke(package);
    void AddKillsAccomplishedAction() => KillsAccomplishedAction?.Invoke();

    /// <summary>
    /// Entering MainMenu or Level forces a flush, skipping the active-scene check in
    /// SceneBasedReport.
    /// </summary>
    void SceneManager_activeSceneChanged(Scene sceneFrom, Scene sceneTo)
    {
        switch (sceneTo.name)
        {
            case "MainMenu":
            case "Level":
                SceneBasedReport(true);
                break;
        }
    }

    void SceneBasedReport(bool force = false)
    {
        if (force || SceneManager.GetActiveScene().name.Equals("MainMenu"))
        {
            ReportAchievementsNow();
        }
    }

    /// <summary>
    /// Sends every queued partial report, then empties the queue; ReportNow does not change the
    /// list, so the loop is not disturbed.
    /// </summary>
    public void ReportAchievementsNow()
    {
        for (int i = 0; i < reportActions.Count; i++)
        {
            reportActions[i].action?.Invoke();
        }
        reportActions.Clear();
    }

    private void Report(string id, float progress = 1f)
    {
        GamersNetwork.GetAchievement(id);
        // A missing achievement gives null, which makes the lifted comparison false, so nothing is
        // sent or queued; achievements already at 100 percent are skipped too.
        if (GamersNetwork.GetAchievement(id)?.Percent < 100)
        {
            if (progress >= 1f)
            {
                // A complete report is sent immediately, and any queued partial report for the
                // same id is dropped so it cannot be sent afterwards.
                ReportNow(id, progress);
                for (int i = 0; i < reportActions.Count; i++)
                {
                    if (reportActions[i].achievementId == id)
                    {
                        reportActions.RemoveAt(i);
                        break;
                    }
                }
            }
            else
            {
                try
                {
                    for (int i = 0; i < reportActions.Count; i++)
                    {
                        var item = reportActions[i];
                        if (item.achievementId == id)
                        {
                            // The list holds a struct, so the changed copy must be written back to
                            // update the entry.
                            item.action = () => ReportNow(id, progress);
                            reportActions[i] = item;
                            return;
                        }
                    }
                    reportActions.Add(new AchievementReportAction() { achievementId = id, action = () => ReportNow(id, progress) });
                }
                finally
                {
                    // Runs after both the early return and the Add, flushing the queue right away
                    // only while the MainMenu scene is active.
                    SceneBasedReport(false);
                }
            }
        }
    }

    private void ReportNow(string id, float progress)
    {
        // Progress is sent as a percentage clamped to 0..100. Values within 0.001 of a whole
        // number are snapped to it, so a value like 30.000002 is sent as 30 while 37.5 stays as it
        // is.
        float reportedProgress = Mathf.Clamp(progress * 100f, 0f, 100f);
        if (Mathf.Abs(Mathf.RoundToInt(reportedProgress) - reportedProgress) < 0.001f)
        {
            reportedProgress = Mathf.RoundToInt(reportedProgress);
        } 
        GamersNetwork.ReportAchievement(id, reportedProgress);
        if (debugLog)
        {
            Debug.Log($"[{nameof(AchievementsManager)}] Reported achievement {id.Quoted()} ({reportedProgress}%) to GamersNetwork");
        }
    }
}
