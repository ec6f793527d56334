/*
 * Tests the level flow: choosing levels and packages and unlocking them, the objectives HUD, the
 * tips pager, and achievements, leaderboards and saved progress. Menu builds the selection systems
 * in code over sixteen test levels numbered 1 to 16, which the assertions treat as two packages of
 * eight. Start instead loads the program's start scene under a chosen scene name and picks up its
 * LevelsManager. Succeed feeds results into whichever manager is current. UI parts are built as
 * inactive prefabs, or as components whose fields are set before they run. Frames lets the
 * bindings and visibilities update before each assert.
 */
using System.Collections.Generic;
using System.Linq;
using CS.AudioToolkit;
using Example;
using GALDAVIA.Entities;
using GALDAVIA.Entities.Vehicle;
using GALDAVIA.Levels;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.States;
using ZALVETIA.GamersNetwork;
using ZALVETIA.GameSDK.Profiles;
using GN = ZALVETIA.GamersNetwork.GamersNetwork;

namespace Game.Tests
{
    /// <summary>An entity that takes part in the level while active is set.</summary>
    public class TestEntity : MonoBehaviour, IPhysicsEntity
    {
        /// <summary>
        /// Public and mutable so a test can mark the entity as defeated by setting it to false,
        /// which Active then reports.
        /// </summary>
        public bool active = true;
        public bool Active => active;
    }

    /// <summary>An area the listed entities have to reach.</summary>
    public class TestFinishArea : AFinishCriteria_Area
    {
        /// <summary>
        /// Filled by the test after creation; the base class reads it through RequiredEntities.
        /// </summary>
        public List<IPhysicsEntity> required = new List<IPhysicsEntity>();
        protected override IEnumerable<IPhysicsEntity> RequiredEntities => required;
    }

    /// <summary>
    /// Levels: the menu's systems (selected package and level bindings, LevelsManager with two packages of
    /// eight levels, the localizer) and the level-select screen, objectives HUD, tips and gamer-network
    /// managers built in code as the scenes hold them; the achievements and the saved progress in the start's scene.
    /// </summary>
    public class LevelsTests : EngineTest
    {
        /// <summary>
        /// Sixteen levels numbered 1 to 16, all sharing one name key, so levels[n - 1] is level n.
        /// </summary>
        private readonly List<Level> levels = Enumerable.Range(1, 16).Select(n => SceneBuilder.New<Level>(("levelNumber", n), ("levelNameLokaKey", "LC_MENU_PLAY"))).ToList();
        private LevelsManager manager;
        private RootBinding<Level> selectedLevel;

        private void Menu()
        {
            // Builds the localizer and language selector, then a SelectedPackage binding holding
            // 1, which the manager finds by the name it is given. Next comes the SelectedLevel
            // binding, and last the manager with all sixteen levels.
            LocalizationTests.MakeLocalizer();
            Make<LanguageSelector>("selector");
            Make<RootBinding<int>>("SelectedPackage", null, ("rootData", 1));
            selectedLevel = Make<RootBinding<Level>>("SelectedLevel");
            manager = Make<LevelsManager>("Levels", null, ("levels", levels), ("selectedPackageBindingName", "SelectedPackage"));
        }

        private static GameObject Prefab(string name, params System.Type[] components)
        {
            // The holder is inactive, so the prefab under it never runs its components. It serves
            // only as a template that the creators instantiate.
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var prefab = SceneBuilder.Child(holder, name);
            foreach (var type in components)
                prefab.AddComponent(type);
            return prefab;
        }

        /// <summary>A button (with the Button it drives) on a child of parent.</summary>
        private static T ButtonAt<T>(Transform parent, string name, params (string field, object value)[] fields) where T : Component
        {
            // The object stays inactive until both the Button and the component with its fields
            // are added. The component therefore starts with its fields set and a Button beside
            // it, which Click relies on.
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            go.AddComponent<Button>();
            var button = SceneBuilder.Add<T>(go, fields);
            go.SetActive(true);
            return button;
        }

        /// <summary>
        /// Invokes the Button's onClick listeners directly, without going through input events.
        /// </summary>
        private static void Click(Component button) => button.GetComponent<Button>().onClick.Invoke();

        private static string Text(Component text) => text.GetComponent<TextMeshProUGUI>().text;

        private void Succeed(int from, int to)
        {
            // Marks levels from to to as succeeded, inclusive and 1-based. Each gets resources 100
            // + n, a badge when n is even, and 10 unique kills; for example, Succeed(1, 3) reports
            // 101, 102 with a badge, and 103.
            for (var n = from; n <= to; n++)
                manager.LevelSucceeded(levels[n - 1], 100 + n, n % 2 == 0, 10);
        }

        /// <summary>
        /// The start's scene, loaded as the named scene, after a few frames; the manager is its LevelsManager.
        /// </summary>
        private List<Level> Start(string sceneName)
        {
            // The start scene is loaded under sceneName, so a test can choose between MainMenu and
            // Level behaviour. Five frames let the scene start before its manager is looked up,
            // and the selected package's levels are returned.
            Program.BuildStartScene().Load(sceneName);
            Frames(5);
            manager = Object.FindObjectOfType<LevelsManager>();
            return manager.GetLevelsOfSelectedPackage();
        }

        [Fact]
        public void LevelAndEpisodeSelection()
        {
            Menu();
            // Each entry has its own level binding, the unlocked and selected visibilities, and a
            // select button. The last two are tied by name to the SelectedLevel binding.
            var entry = Prefab("Level", typeof(RootBinding<Level>), typeof(LevelUnlockedVisibility), typeof(Button));
            SceneBuilder.Add<LevelSelectedVisibility>(entry, ("Source2Name", "SelectedLevel"));
            SceneBuilder.Add<SelectLevelButton>(entry, ("Source2Name", "SelectedLevel"));
            var list = new GameObject("Entries");
            // Creates one entry per level of the selected package under Entries, each named Level
            // plus its number.
            Make<LevelsListCreator>("List", null, ("prefab", entry), ("selectedLevelBindingName", "SelectedLevel"), ("instantiationParent", list.transform));
            // The base string is not localized, so {0} {1} yields the package-and-level numbers
            // followed by the localized level name, as in 1-1 Play.
            var levelText = MakeWith<LevelText>("LevelText", typeof(TextMeshProUGUI), ("SourceName", "SelectedLevel"), ("baseString", "{0} {1}"), ("baseStringLocalized", false));
            var episode = Make<RootBinding<int>>("Episode2", null, ("rootData", 2));
            var episodeText = MakeWith<EpisodeText>("EpisodeText", typeof(TextMeshProUGUI), ("key", "LC_SCORE"), ("episodeNumberBindingName", "SelectedPackage"));
            // The state visibility, the unlock and select buttons and the selected visibility are
            // children of the binding that holds 2. They are asserted against package 2 below.
            var unlockable = Make<LevelPackageStateVisibility>("Unlockable", episode.transform, ("visibleOn", new List<LevelsManager.LevelPackageState> { LevelsManager.LevelPackageState.Unlockable }));
            var unlock = ButtonAt<UnlockLevelPackageButton>(episode.transform, "Unlock");
            var select = ButtonAt<SelectLevelPackageButton>(episode.transform, "Select", ("Source2Name", "SelectedPackage"));
            var episodeSelected = Make<EpisodeSelectedVisibility>("Selected", episode.transform, ("Source2Name", "SelectedPackage"));
            Frames(3);

            // Package 1 listed; only its first level is unlocked, and selected.
            Assert.Equal(Enumerable.Range(1, 8).Select(n => $"Level{n}"), list.transform.Cast<Transform>().Select(t => t.name));
            Assert.Same(levels[0], selectedLevel.Data);
            Assert.Equal(new[] { true, false }, new[] { 0, 1 }.Select(i => list.transform.GetChild(i).GetComponent<LevelUnlockedVisibility>().IsVisible == true));
            Assert.Equal("1-1 Play", Text(levelText));
            Assert.Equal("<uppercase>Score: 1</uppercase> - Level Pack 1", Text(episodeText));

            // Completing levels 1 to 3 unlocks level 4. Clicking the fourth entry selects it, and
            // only that entry shows as selected.
            Succeed(1, 3);
            Frames(2);
            Click(list.transform.GetChild(3));
            Frames(2);
            Assert.Same(levels[3], selectedLevel.Data);
            Assert.Equal(new[] { false, false, false, true, false }, list.transform.Cast<Transform>().Take(5).Select(t => t.GetComponent<LevelSelectedVisibility>().IsVisible == true));
            Assert.True(list.transform.GetChild(3).GetComponent<LevelUnlockedVisibility>().IsVisible);
            // The level text follows the language.
            LanguageSelector.SelectedLanguage = Localizer.LanguageId.German;
            Frames(2);
            Assert.Equal("1-4 Spielen", Text(levelText));

            // Package 2 is locked until package 1 is done, then unlockable, then unlocked by its button.
            Assert.Equal(LevelsManager.LevelPackageState.Locked, manager.GetPackageState(2));
            // The unlock button does nothing while package 1 is unfinished. Once levels 4 to 8
            // succeed, package 2 becomes Unlockable; the button then unlocks it, and the
            // Unlockable visibility hides.
            Click(unlock);
            Assert.Equal(LevelsManager.LevelPackageState.Locked, manager.GetPackageState(2));
            Succeed(4, 8);
            Frames(2);
            Assert.True(unlockable.IsVisible);
            Click(unlock);
            Frames(2);
            Assert.Equal((LevelsManager.LevelPackageState.Unlocked, false), (manager.GetPackageState(2), unlockable.IsVisible == true));

            // Selecting package 2 lists its levels and selects its unlocked one.
            Click(select);
            Frames(3);
            Assert.True(episodeSelected.IsVisible);
            // The list is rebuilt with levels 9 to 16, and the selection moves to levels[8], level
            // 9, shown as 2-1.
            Assert.Equal(Enumerable.Range(9, 8).Select(n => $"Level{n}"), list.transform.Cast<Transform>().Select(t => t.name));
            Assert.Same(levels[8], selectedLevel.Data);
            Assert.Equal("2-1 Spielen", Text(levelText));
        }

        [Fact]
        public void LevelObjectivesHud()
        {
            var finish = Make<LevelFinishHandler>("Finish");
            // The visibilities show or hide their children, so each sits on its own object.
            var entry = Prefab("Objective", typeof(RootBinding<ILevelFinishCriteria>));
            SceneBuilder.Child(entry, "Achieved").AddComponent<LevelFinishCriteriaAchievedVisibility>();
            SceneBuilder.Child(entry, "Failed").AddComponent<LevelFinishCriteriaFailedVisibility>();
            var count = SceneBuilder.Child(entry, "Count");
            count.AddComponent<TextMeshProUGUI>();
            count.AddComponent<LevelFinishCriteriaCountText>();
            // The Entity row binds one entity and shows whether that entity in particular has
            // reached or failed the objective.
            var entityRow = SceneBuilder.Child(entry, "Entity");
            entityRow.AddComponent<IPhysicsEntityRootBinding>();
            SceneBuilder.Child(entityRow, "Achieved").AddComponent<LevelFinishCriteriaSpecificEntityAchievedVisibility>();
            SceneBuilder.Child(entityRow, "Failed").AddComponent<LevelFinishCriteriaSpecificEntityFailedVisibility>();
            var hud = Make<LevelFinishCriteriaUIListCreator>("Objectives", null, ("objectivePrefab", entry));
            var a = Make<TestEntity>("A");
            // Entity A carries a sprite binding, which the entity-to-sprite binding made below
            // resolves from A.
            var sprite = a.gameObject.AddComponent<RootBinding<Sprite>>();
            var b = Make<TestEntity>("B");
            // The area requires both A and B and has identifier B, which the area name text then
            // shows.
            var area = Make<TestFinishArea>("Exit", null, ("identifier", AFinishCriteria_Area.FinishAreaIdentifier.B));
            area.required.AddRange(new IPhysicsEntity[] { a, b });
            var areaBinding = Make<FinishAreaIdentifierRootBinding>("Area");
            var areaName = MakeWith<FinishAreaIdentifierText>("AreaName", typeof(TextMeshProUGUI));
            // Adds a zombie counter to the entity systems. With no zombies in this scene, the
            // HasZombies visibility stays off.
            EntitiesTests.Systems().AddComponent<PhysicsEntitiesCounter_Zombies>();
            var zombies = Make<HasZombiesInLevelVisibility>("HasZombies");
            var vehicle = Make<Vehicle>("Pickup");
            var engine = Make<IsEngineDestroyedVisibility>("EngineDestroyed");
            Frames(3);

            var objective = hud.transform.GetChild(0);
            var row = objective.Find("Entity").GetComponent<IPhysicsEntityRootBinding>();
            // The row is bound to A by hand and the area binding to the area's identifier. The
            // sprite binding is created afterwards and reads the Entity binding by name.
            row.SetImmediate(a);
            var spriteBinding = Make<IPhysicsEntityToSpriteBindingBinding>("Sprite", null, ("SourceName", "Entity"));
            areaBinding.SetImmediate(area.Identifier);
            Frames(2);
            Assert.Equal(1, hud.transform.childCount);
            // The count shows 2, the number of entities the area requires.
            Assert.Equal("2", Text(objective.Find("Count")));
            Assert.Equal("B", Text(areaName));
            Assert.Same(sprite, spriteBinding.Data);
            Assert.Equal((false, false, false, false), (objective.GetComponentInChildren<LevelFinishCriteriaAchievedVisibility>().IsVisible == true,
                objective.GetComponentInChildren<LevelFinishCriteriaFailedVisibility>().IsVisible == true,
                row.GetComponentInChildren<LevelFinishCriteriaSpecificEntityAchievedVisibility>().IsVisible == true, zombies.IsVisible == true));

            // A reaches the area; B is defeated outside it.
            EngineHost.SendMessageToAll("OnTriggerEnter2D", a.gameObject.AddComponent<CircleCollider2D>());
            // With B inactive the objective can no longer be met, so it shows failed rather than
            // achieved, while A's own row shows achieved. Destroying the vehicle's engine turns
            // the engine visibility on.
            b.active = false;
            vehicle.IsEngineDestroyed = true;
            Frames(2);
            Assert.True(row.GetComponentInChildren<LevelFinishCriteriaSpecificEntityAchievedVisibility>().IsVisible);
            Assert.False(row.GetComponentInChildren<LevelFinishCriteriaSpecificEntityFailedVisibility>().IsVisible);
            Assert.Equal((false, true, true), (objective.GetComponentInChildren<LevelFinishCriteriaAchievedVisibility>().IsVisible == true,
                objective.GetComponentInChildren<LevelFinishCriteriaFailedVisibility>().IsVisible == true, engine.IsVisible == true));

            // Deactivating the area removes its objective from the HUD.
            area.gameObject.SetActive(false);
            Frames(2);
            Assert.Equal(0, hud.transform.childCount);
        }

        [Fact]
        public void TipsPager()
        {
            // The BestPractices state layer holds the three tip names as its states, and the state
            // is set to the name of the tip shown.
            Make<StateManager>("States", null, ("layerDefinitions", Program.LayerDefinitions(("BestPractices", "", new[] { "One", "Two", "Three" }))));
            var level = Make<RootBinding<Level>>("SelectedLevel", null, ("rootData", levels[0]));
            // A threshold of -1 shows a tip on every level; otherwise a tip shows from its
            // threshold level up. Level 1 therefore gets One and Three, and level 3 gets all
            // three.
            BestPracticesManager.BestPractice Tip(string name, int threshold) => SceneBuilder.New<BestPracticesManager.BestPractice>(("_name", name), ("_levelThreshold", threshold));
            var all = new List<BestPracticesManager.BestPractice> { Tip("One", -1), Tip("Two", 3), Tip("Three", 1) };
            var tips = Make<BestPracticesManager>("Tips", null, ("bestPractices", all));
            var next = MakeWith<BestPracticesNavigationButton>("Next", typeof(Button));
            var prev = MakeWith<BestPracticesNavigationButton>("Prev", typeof(Button), ("direction", BestPracticesNavigationButton.Direction.Prev));
            var page = MakeWith<BestPracticesPageText>("Page", typeof(TextMeshProUGUI));
            Frames(3);

            // Level 1 shows the tips without threshold or with threshold 1; the first is shown.
            Assert.Equal("1 / 2", Text(page));
            // Paging wraps around: next from the last tip goes to the first, and prev from the
            // first goes to the last.
            Click(next);
            Frames(1);
            Assert.Equal(("2 / 2", "Three"), (Text(page), Object.FindObjectOfType<StateManager>().GetState("BestPractices")));
            Click(next);
            Frames(1);
            Assert.Equal("1 / 2", Text(page));
            Click(prev);
            Frames(1);
            Assert.Equal("2 / 2", Text(page));

            // Level 3 adds its tip; the pager goes on from the shown one.
            level.SetImmediate(levels[2]);
            Frames(2);
            Click(next);
            Frames(1);
            // Prev from the first of three wraps to 3 / 3.
            Assert.Equal("1 / 3", Text(page));
            Click(prev);
            Frames(1);
            Assert.Equal("3 / 3", Text(page));

            // A level that unlocks no tip has none to page through.
            all.RemoveAll(t => t.Name != "Two");
            // Only Two, with threshold 3, remains, so level 1 has no tips. The count is 0, the
            // index -1, and the buttons change nothing.
            level.SetImmediate(levels[0]);
            Frames(2);
            Click(next);
            Click(prev);
            Assert.Equal((0, -1), (tips.BPCount, tips.CurrentBPIdx));
        }

        [Fact]
        public void AchievementsAndLeaderboards()
        {
            // The start's gamer network holds the boards its LeaderboardsManager reports to.
            Start("MainMenu");
            // The gamer network is initialised by hand and the recorded sounds cleared, so only
            // sounds played during this test are checked.
            Object.FindObjectOfType<GN>().Initialize();
            AudioController.Played.Clear();
            Frames(3);

            // A package's board is fed once all its levels are done, the game's once all levels are.
            Succeed(1, 7);
            // A score of -1 means the board has received no report yet.
            Assert.Equal(-1, GN.GetLeaderboard("LowestResourceOverallE1").Score);
            Succeed(8, 8);
            // The package board gets the sum of resources 101 to 108, which is 836. After all
            // sixteen levels, the overall board gets 101 to 116, which is 1736.
            Assert.Equal(Enumerable.Range(1, 8).Sum(n => 100 + n), GN.GetLeaderboard("LowestResourceOverallE1").Score);
            Succeed(9, 16);
            Assert.Equal(Enumerable.Range(1, 16).Sum(n => 100 + n), GN.GetLeaderboard("LowestResourceOverall").Score);

            // A first-time achievement plays its sound.
            GN.ReportAchievement("FirstEnemyKilled");
            Frames(2);
            Assert.Contains("AchievementUnlocked", AudioController.Played.Select(p => p.audioID));
        }

        [Fact]
        public void AchievementsSendProgressInTheMainMenuAndCompletionAtOnce()
        {
            // In a level the partial progress (the start's report, then four levels of chapter one with
            // three badges and 10 unique kills each) waits.
            var package = Start("Level");
            Object.FindObjectOfType<GN>().Initialize();
            float Percent(string id) => GN.GetAchievement(id).Percent;
            // Levels 1 to 4 succeed, each with resources 100 and 10 unique kills, and only the
            // first three with badges.
            for (var i = 0; i < 4; i++)
                manager.LevelSucceeded(package[i], 100, i < 3, 10);
            Frames(2);
            // Every achievement still reads -1, so nothing has been sent yet.
            Assert.All(Program.AchievementIds, id => Assert.Equal(-1f, Percent(id)));
            // The first kill is complete: it is sent at once.
            Object.FindObjectOfType<StatisticsManager>().TotalEnemyKills = 1;
            Frames(2);
            Assert.Equal(100f, Percent("FirstEnemyKilled"));

            // The main menu sends the latest queued values (chapter two's negative progress as 0).
            SceneManager.LoadScene("MainMenu");
            // For example, 4 of 8 levels give 50 on ChapterOneAccomplished, 3 badges of 8 give
            // 37.5, and 4 × 10 unique kills give 40 and 10 on the two kill achievements.
            Assert.Equal(new[] { 50f, 0f, 37.5f, 0f, 40f, 10f }, new[] { "ChapterOneAccomplished", "ChapterTwoAccomplished", "ChapterOneAllResourceBadges",
                "ChapterTwoAllResourceBadges", "UniqueEnemiesKilled1", "UniqueEnemiesKilled2" }.Select(Percent));
            // In the main menu progress goes out at once.
            manager.LevelSucceeded(package[4], 100, false, 10);
            Frames(2);
            Assert.Equal((62.5f, 50f), (Percent("ChapterOneAccomplished"), Percent("UniqueEnemiesKilled1")));
        }

        [Fact]
        public void LevelsProgressAndKillsSurviveASaveAndANewStart()
        {
            var package = Start("MainMenu");
            // Level i succeeds with resources 1000 × i + 5, a badge on even i and i unique kills.
            // Package 2 is then unlocked and the kills set to 7 before saving.
            for (var i = 0; i < 8; i++)
                manager.LevelSucceeded(package[i], 1000L * i + 5, i % 2 == 0, i);
            manager.UnlockPackage(2);
            Object.FindObjectOfType<StatisticsManager>().TotalEnemyKills = 7;
            Frames(2);
            // The results are copied out before SaveProfile so they can be compared after the
            // reload.
            var saved = manager.Results.Select(r => (r.levelNumber, r.resources, r.badge, r.uniqueKills)).ToList();
            ProfilesHandler.instance.SaveProfile();

            // Resets the engine over the same data path, so the next start reads back the saved
            // profile.
            EngineHost.Reset(DataPath);
            var raised = 0;
            System.Action onRaised = () => raised++;
            // The counters are attached only around the start and removed in finally, so they do
            // not stay on the static events even if the start throws.
            LevelsProfile.HighestSucceededLevelChanged += onRaised;
            StatisticsProfile.KillsChanged += onRaised;
            try
            {
                Start("MainMenu");
            }
            finally
            {
                LevelsProfile.HighestSucceededLevelChanged -= onRaised;
                StatisticsProfile.KillsChanged -= onRaised;
            }
            Assert.Equal(saved, manager.Results.Select(r => (r.levelNumber, r.resources, r.badge, r.uniqueKills)));
            // After the reload, the results match the saved copy, the highest succeeded level is
            // 8, package 2 is still unlocked, and the kill count is 7.
            Assert.Equal((8, LevelsManager.LevelPackageState.Unlocked, 7), (manager.HighestSucceededLevel, manager.GetPackageState(2),
                Object.FindObjectOfType<StatisticsManager>().TotalEnemyKills));
            // A loaded progress is neither a rise of the highest level nor new kills.
            Assert.Equal(0, raised);
        }
    }
}
