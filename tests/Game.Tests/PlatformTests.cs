/*
 * Exercises the platform services through the engine test harness: the file system in its
 * synchronous, Task and callback forms, the user context, save tails and cloud history, the cloud
 * conflict dialog, and the gamer network with achievements, leaderboards, custom reportables and
 * its UI widgets. Three test doubles stand in for backends. PendingUser holds the sign-in response
 * so a test decides when the log-in finishes, RecordingNetwork logs the calls that reach it, and
 * FlakyReportable scripts its report results. Systems are built on scene objects with Make and
 * given a few Frames to start before anything is asserted, and asynchronous calls are driven by
 * stepping frames because their continuations resume on the frame loop. Dispose clears the static
 * singleton registry so systems from one test do not carry into the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZALVETIA.Essentials;
using ZALVETIA.FileSystem;
using ZALVETIA.GamersNetwork;
using ZALVETIA.UserHandling;
using FS = ZALVETIA.FileSystem.FileSystem;
using GN = ZALVETIA.GamersNetwork.GamersNetwork;

namespace Game.Tests
{
    /// <summary>
    /// A user backend whose sign-in finishes when the test says so.
    /// </summary>
    public class PendingUser : AUserHandlingImplementation
    {
        /// <summary>
        /// Set by Initialize and left incomplete; a test later fills in its User and Result, then
        /// steps frames so the user context picks the finished log-in up. Null until a UserContext
        /// has initialized this backend.
        /// </summary>
        public Response_User Pending;

        /// <summary>
        /// Keeps the response without completing it, so the sign-in stays pending until a test
        /// writes its Result.
        /// </summary>
        public override void Initialize(Response_User response) => Pending = response;
    }

    /// <summary>
    /// The Debug gamer network with chosen features; it records what reaches it.
    /// </summary>
    public class RecordingNetwork : GamersNetworkImplementation_Debug
    {
        /// <summary>
        /// Starts at the enum's default value, which the tests treat as no features: show, reset
        /// and log-out calls are refused until a test assigns flags. Because SupportedFeatures
        /// reads this field on each access, reassigning it in the middle of a test takes effect at
        /// once.
        /// </summary>
        public GamersNetworkImplementationFeatures Features;
        /// <summary>
        /// Each call that reaches this backend, in arrival order, as short text such as "score
        /// Lowest 50"; tests compare the whole list.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public override GamersNetworkImplementationFeatures SupportedFeatures => Features;

        /// <summary>
        /// Records both the leaderboard id and the score, so tests can see which reports were sent
        /// and with what value.
        /// </summary>
        public override void ReportLeaderboardScore(string remoteLeaderboardId, long score, Response response) => Done(response, $"score {remoteLeaderboardId} {score}");

        public override void ResetAchievements(Response response) => Done(response, "reset");

        public override void ShowAchievements(Response response) => Done(response, "show achievements");

        public override void ShowLeaderboard(string remoteLeaderboardId, Response response) => Done(response, $"show leaderboard {remoteLeaderboardId}");

        /// <summary>
        /// Logs the call and completes the response with Success synchronously, so a caller
        /// checking Result right after the call already sees it finished.
        /// </summary>
        private void Done(Response response, string call)
        {
            Calls.Add(call);
            response.Result = CallResult.Success;
        }
    }

    /// <summary>
    /// A custom reportable: its first report fails retryably, its second for good, later ones succeed.
    /// </summary>
    public class FlakyReportable : IReportable
    {
        /// <summary>
        /// Count of Report calls so far; it also selects the scripted result.
        /// </summary>
        public int Reports;

        /// <summary>
        /// False on every read, so this reportable never shows itself as mid-report.
        /// </summary>
        public bool IsReporting => false;

        /// <summary>
        /// Trace: the first call gives Reports 1, CanRetry true and Failed; the second gives
        /// Reports 2, CanRetry false and Failed; the third and later give Success with CanRetry
        /// false.
        /// </summary>
        public void Report(IGamersNetworkImplementation implementation, Response_Report response)
        {
            Reports++;
            response.CanRetry = Reports == 1;
            response.Result = Reports <= 2 ? CallResult.Failed : CallResult.Success;
        }

        /// <summary>
        /// Does nothing, so the counter survives a reset and the test can count every report.
        /// </summary>
        public void Reset()
        {
        }
    }

    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it; the scene helpers and
    /// Frames used below step the engine between actions and assertions.
    /// </summary>
    public class PlatformTests : EngineTest
    {
        public override void Dispose()
        {
            base.Dispose();
            // A destroyed UnInitializable UserContext never leaves the static registry
            // (SingletonSystem.Destroy waits for NotInitialized), unlike in a fresh process.
            SingletonSystemRegistry.SingletonSystems.Clear();
        }

        /// <summary>
        /// Continuations resume on the frame loop, so frames must be stepped for the task to
        /// finish. Steps one frame at a time, up to 200, until the task completes, then reads
        /// Result whatever state the task is in.
        /// </summary>
        private static T Await<T>(Task<T> task)
        {
            for (var i = 0; i < 200 && !task.IsCompleted; i++)
                Frames(1);
            return task.Result;
        }

        /// <summary>
        /// Creates the FileSystem with the given backend in its implementation field and gives it
        /// two frames to start, so its State can be checked right away.
        /// </summary>
        private static FS MakeFileSystem(FileSystemImplementationBase implementation)
        {
            var fileSystem = Make<FS>("FileSystem", null, ("implementation", implementation));
            Frames(2);
            return fileSystem;
        }

        /// <summary>
        /// Builds the GamersNetwork with a 0.01 s delay for its delayed queue, one achievement
        /// named FirstEnemyKilled, and two leaderboards: Lowest (lower is better, minimum 0) and
        /// Highest (higher is better, minimum 10). Extra field pairs are appended after these
        /// defaults, so a test can also set fields such as the enabled flags.
        /// </summary>
        private static GN MakeNetwork(GamersNetworkImplementationBase implementation, params (string field, object value)[] more)
        {
            var fields = new List<(string, object)>
            {
                ("_implementation", implementation),
                ("delayedQueueDeltaTime", 0.01f),
                ("_achievements", new[] { Program.NewAchievement("FirstEnemyKilled") }),
                ("_leaderboards", new[]
                {
                    Program.NewLeaderboard("Lowest", Leaderboard.LeaderboardType.Lowest_Is_Better, 0),
                    Program.NewLeaderboard("Highest", Leaderboard.LeaderboardType.Higher_Is_Better, 10),
                }),
            };
            fields.AddRange(more);
            var network = Make<GN>("GamersNetwork", null, fields.ToArray());
            Frames(2);
            return network;
        }

        [Fact]
        public void FilesAreWrittenReadAndDeletedInAllThreeForms()
        {
            var fileSystem = MakeFileSystem(ScriptableObject.CreateInstance<MonoFileSystemHandler>());
            Assert.Equal(SystemState.Operational, fileSystem.State);
            var bytes = Encoding.UTF8.GetBytes("save");

            // Task form: the write lands under DataPath, with the slash in the relative path
            // turned into a directory, and both the async read and the sync existence check see
            // it.
            Assert.Equal(CallResult.Success, Await(FS.WriteAllBytes("saves/a.dat", bytes)));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(DataPath, "saves", "a.dat")));
            Assert.Equal(bytes, Await(FS.ReadAllBytes("saves/a.dat")).Data);
            Assert.Equal(CallResult.Success, FS.ExistsSync("saves/a.dat"));

            // Callback form: both callbacks add to one list in call order, so the delete result
            // comes before the exists result, and the exists check after the delete reports Failed
            // because the file is gone.
            var results = new List<CallResult>();
            FS.DeleteFile("saves/a.dat", results.Add);
            FS.Exists("saves/a.dat", results.Add);
            Frames(2);
            Assert.Equal(new[] { CallResult.Success, CallResult.Failed }, results);
            // On an operational system a read of a missing file gives Failed, while on a system
            // that is not operational the same calls give Error, as the iCloud test shows.
            Assert.Equal(CallResult.Failed, FS.ReadAllBytesSync("saves/a.dat", out _));

            Assert.Equal(CallResult.Success, FS.WriteAllBytesSync("b.dat", bytes));
            FS.ReadAllBytes("b.dat", response => results.Add(response.Result));
            Frames(1);
            Assert.Equal(CallResult.Success, results.Last());

            // Deleting the parent directory also removes the nested one, as the later check on
            // dir/sub shows.
            Assert.Equal(CallResult.Success, FS.DirectoryCreateSync("dir/sub"));
            Assert.Equal(CallResult.Success, Await(FS.DirectoryExists("dir/sub")));
            Assert.Equal(CallResult.Success, FS.DirectoryDeleteSync("dir"));
            Assert.Equal(CallResult.Failed, FS.DirectoryExistsSync("dir/sub"));
        }

        [Fact]
        public void FilesAreCopiedAndMoved()
        {
            MakeFileSystem(ScriptableObject.CreateInstance<MonoFileSystemHandler>());
            var bytes = new byte[] { 1, 2, 3 };
            FS.WriteAllBytesSync("a.dat", bytes);

            // The extension methods return Tasks; after the move there is no file left at its
            // source, and the moved file keeps the copied bytes.
            Assert.Equal(CallResult.Success, Await(FileSystemExtensions.CopyFileAsync("a.dat", "b.dat")));
            Assert.Equal(CallResult.Success, Await(FileSystemExtensions.MoveFileAsync("b.dat", "c.dat")));
            Assert.False(File.Exists(Path.Combine(DataPath, "b.dat")));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(DataPath, "c.dat")));
            // A missing source fails the copy and leaves the destination untouched.
            Assert.Equal(CallResult.Error, Await(FileSystemExtensions.CopyFileAsync("missing.dat", "c.dat")));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(DataPath, "c.dat")));
            // So does a missing source in a move.
            Assert.Equal(CallResult.Error, Await(FileSystemExtensions.MoveFileAsync("missing.dat", "c.dat")));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(DataPath, "c.dat")));
        }

        [Fact]
        public void TheICloudHandlerNeverBecomesOperationalSoFileCallsFail()
        {
            var fileSystem = MakeFileSystem(ScriptableObject.CreateInstance<iCloudFileSystemHandler>());

            // Its Initialize reports Failed, which leaves the system Uninitialized (retryable).
            Assert.Equal(SystemState.Uninitialized, fileSystem.State);
            // Because the system is not Operational, calls return Error rather than Failed, the
            // out array is null, and the write leaves no file on disk.
            Assert.Equal(CallResult.Error, FS.ReadAllBytesSync("a.dat", out var bytes));
            Assert.Null(bytes);
            Assert.Equal(CallResult.Error, Await(FS.WriteAllBytes("a.dat", new byte[1])));
            Assert.False(File.Exists(Path.Combine(DataPath, "a.dat")));
        }

        [Fact]
        public void TheFileSystemWaitsForTheUserContext()
        {
            // Awaits started from here resume on the frame loop (as in the engine), not on the test runner's context.
            Frames(1);
            // The pending backend holds the log-in open, so the file system, which waits for the
            // user, stays Initializing.
            var user = ScriptableObject.CreateInstance<PendingUser>();
            var userContext = Make<UserContext>("UserContext", null, ("_implementation", user));
            var fileSystem = MakeFileSystem(ScriptableObject.CreateInstance<MonoFileSystemHandler>());
            Assert.Equal(SystemState.Initializing, fileSystem.State);

            // Completing the pending response is enough: within two frames the user context
            // becomes Initialized, raises UserChanged once, and the file system moves on to
            // Operational.
            var changes = 0;
            Action changed = () => changes++;
            UserContext.UserChanged += changed;
            user.Pending.User = new User("7", "Player");
            user.Pending.Result = CallResult.Success;
            Frames(2);
            // UserChanged is static, so the handler is removed before the asserts; otherwise it
            // would outlive this test.
            UserContext.UserChanged -= changed;

            Assert.Equal(SystemState.Initialized, userContext.State);
            Assert.Equal("Player", userContext.CurrentUser.UserDisplayName);
            Assert.Equal(1, changes);
            Assert.Equal(SystemState.Operational, fileSystem.State);
        }

        [Fact]
        public void AUserContextWithoutImplementationIsUnInitializable()
        {
            // No _implementation field is set, so after start-up the context marks itself
            // UnInitializable and has no current user.
            var userContext = Make<UserContext>("UserContext");
            Frames(2);

            Assert.Equal(SystemState.UnInitializable, userContext.State);
            Assert.Null(userContext.CurrentUser);

            // Destroyed, it has nothing to deinitialize and leaves the registry.
            UnityEngine.Object.Destroy(userContext.gameObject);
            Frames(2);
            Assert.DoesNotContain(userContext, SingletonSystemRegistry.SingletonSystems);
        }

        [Fact]
        public void ASaveTailIsWrittenAndParsedAndItsAbsenceTold()
        {
            // SetLocalTail appends a fixed-size tail after the content: the 7 UTF-8 bytes of
            // "level 3" plus Tail.tailSize bytes.
            var local = new ContentWithTail { content = Encoding.UTF8.GetBytes("level 3") };
            local.SetLocalTail();
            var file = local.contentWithTail;
            Assert.Equal(7 + Tail.tailSize, file.Length);

            // Parsing the combined bytes splits them back apart. The content matches, the tail
            // checksum equals ComputeChecksum of the content with 1 as its second argument, and
            // the timestamp and the device name taken from SystemInfo are carried through
            // unchanged.
            var parsed = ContentWithTail.GetContentWithTailOrWithout(file);
            Assert.Equal(local.content, parsed.content);
            Assert.Equal(ZALVETIA.Essentials.Math.Adler32.ComputeChecksum(local.content, 1), parsed.tail.contentChecksum);
            Assert.Equal(local.tail.timestamp, parsed.tail.timestamp);
            Assert.Equal(SystemInfo.deviceName, parsed.tail.deviceName);

            // Bytes without a tail come back as content only, with a null tail; ToString then
            // shows a question mark for each missing tail field, followed by the byte count.
            var plain = ContentWithTail.GetContentWithTailOrWithout(local.content);
            Assert.Null(plain.tail);
            Assert.Equal(local.content, plain.content);
            Assert.Equal("? ? ? 7 bytes", plain.ToString());
        }

        [Fact]
        public void TheCloudHistoryKeepsTheLastTwentySyncedTails()
        {
            // 21 tails with checksums 0 to 20 and timestamps one second apart, all recorded for
            // the same file name.
            var tails = Enumerable.Range(0, 21).Select(i => new Tail { contentChecksum = (uint)i, timestamp = new DateTime(2024, 1, 1, 0, 0, i, DateTimeKind.Utc), deviceName = "d" }).ToArray();
            foreach (var tail in tails)
                CloudHistory.UpdateChecksum("save.dat", tail);

            // After 21 updates only the last twenty remain: checksum 0 has dropped out while 1 and
            // 20 stay, and the history is kept separately for each file name.
            Assert.False(CloudHistory.ContainsChecksum("save.dat", tails[0]));
            Assert.True(CloudHistory.ContainsChecksum("save.dat", tails[1]));
            Assert.True(CloudHistory.ContainsChecksum("save.dat", tails[20]));
            Assert.False(CloudHistory.ContainsChecksum("other.dat", tails[20]));
        }

        [Fact]
        public void TheConflictDialogLoadsItsSceneAndReturnsThePlayersChoice()
        {
            // LoadedSceneNames is shared static state; it is cleared so that the scene loaded by
            // ShowDialog is the only entry.
            SceneManager.LoadedSceneNames.Clear();
            var dialog = Make<iCloudDialogEventHandler_ConfirmScene>("Dialog");
            Frames(1);
            var local = new ContentWithTail { content = new byte[] { 1 }, tail = new Tail { timestamp = DateTime.UtcNow, deviceName = "here" } };
            var cloud = new ContentWithTail { content = new byte[] { 2 }, tail = new Tail { timestamp = DateTime.UtcNow.AddHours(-1), deviceName = "there" } };

            // ShowDialog loads the conflict scene at once, before any frame passes, and leaves the
            // response open until a file is picked.
            var keepLocal = new Response();
            dialog.ShowDialog(local, cloud, keepLocal);
            Assert.Equal(new[] { "CloudConflictScene" }, SceneManager.LoadedSceneNames);
            // The dialog scene's bindings show the two saves.
            var shown = Make<iCloudDialogEventHandler_ConfirmSceneToContentBinding>("Cloud", null, ("contentType", iCloudDialogEventHandler_ConfirmSceneToContentBinding.ContentType.Cloud));
            var newer = Make<iCloudDialogEventHandler_ConfirmSceneToContentNewerBinding>("LocalNewer");
            Frames(2);
            Assert.Same(cloud, shown.Data);
            Assert.True(newer.Data);

            // Only the first pick counts: UseLocalFile sets Failed and the later UseCloudFile does
            // not change it, and after one frame the dialog scene is unloaded.
            iCloudDialogEventHandler_ConfirmScene.UseLocalFile();
            iCloudDialogEventHandler_ConfirmScene.UseCloudFile();
            Frames(1);
            // The handler keeps the local copy on Failed.
            Assert.Equal(CallResult.Failed, keepLocal.Result);
            Assert.Empty(SceneManager.LoadedSceneNames);

            // With no frame stepped in between, the cloud choice sets Succeeded synchronously.
            var keepCloud = new Response();
            dialog.ShowDialog(local, cloud, keepCloud);
            iCloudDialogEventHandler_ConfirmScene.UseCloudFile();
            Assert.Equal(CallResult.Succeeded, keepCloud.Result);
        }

        [Fact]
        public void TheConflictDialogTextShowsASaveAndItsSelectButtonWaitsASecondBeforePicking()
        {
            Frames(1);
            var dialog = Make<iCloudDialogEventHandler_ConfirmScene>("Dialog");
            Frames(1);
            var saved = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Local);
            var local = new ContentWithTail { content = new byte[] { 1, 2, 3 }, tail = new Tail { timestamp = saved } };
            var cloud = new ContentWithTail { content = new byte[] { 4 }, tail = new Tail { timestamp = saved.AddHours(-1) } };
            var response = new Response();
            dialog.ShowDialog(local, cloud, response);

            // The text component reads its save from the binding named by SourceName and its NEWER
            // mark from the binding named by Source2Name.
            Make<iCloudDialogEventHandler_ConfirmSceneToContentBinding>("Local");
            Make<iCloudDialogEventHandler_ConfirmSceneToContentNewerBinding>("LocalNewer");
            var text = MakeWith<iCloud_ContentWithTailText>("LocalText", typeof(TMPro.TextMeshProUGUI), ("SourceName", "Local"), ("Source2Name", "LocalNewer"));
            var useLocal = MakeButton<iCloudDialogEventHandler_SelectFileButton>();
            Frames(2);
            // The text has a header line, then the save time as year/month/day with an unpadded
            // hour, followed by NEWER because the local copy is later, and finally the byte count
            // in brackets.
            Assert.Equal("Use <Cloud/Local> File\n2024/01/02 3:04:05, NEWER\n(3 bytes)", text.GetComponent<TMPro.TextMeshProUGUI>().text);
            // The select button starts non-interactable. The loop sleeps between frames so that
            // real time passes, and gives up after three seconds.
            Assert.False(useLocal.interactable);

            for (var clock = System.Diagnostics.Stopwatch.StartNew(); !useLocal.interactable && clock.ElapsedMilliseconds < 3000;)
            {
                Frames(1);
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(useLocal.interactable);
            // Clicking the button for the local save completes the response with Failed, the same
            // result UseLocalFile gives.
            useLocal.onClick.Invoke();
            Assert.Equal(CallResult.Failed, response.Result);
        }

        [Fact]
        public void AchievementsAreQueuedWhileInitializingAndRiseOnly()
        {
            Frames(1);
            var user = ScriptableObject.CreateInstance<PendingUser>();
            Make<UserContext>("UserContext", null, ("_implementation", user));
            var network = MakeNetwork(ScriptableObject.CreateInstance<GamersNetworkImplementation_Debug>());
            var achievement = GN.GetAchievement("FirstEnemyKilled");
            var achieved = 0;
            Action onAchieved = () => achieved++;
            // The event is static; the finally block removes the handler even if an assert fails.
            Achievement.AchievementFirstTimeAchieved += onAchieved;
            try
            {
                // Not started: the system starts on a log-in, not on its own.
                Assert.Equal(SystemState.Disabled, network.State);
                // Initialize alone moves the network to Initialising, and it stays there while the
                // user log-in is pending.
                network.Initialize();
                Frames(1);
                Assert.Equal(SystemState.Initialising, network.State);

                // While the network is initialising, a report without a percent sets 100 and a
                // later report of 40 does not lower it. The first-time event is held back until
                // the queued report can be sent after the log-in.
                GN.ReportAchievement("FirstEnemyKilled");
                GN.ReportAchievement("FirstEnemyKilled", 40f);
                Assert.Equal(100f, achievement.Percent);
                Assert.Equal(0, achieved);

                user.Pending.User = new User("7", "Player");
                user.Pending.Result = CallResult.Success;
                // The queue is retried after delayedQueueDeltaTime (a real-time Task.Delay).
                for (var clock = System.Diagnostics.Stopwatch.StartNew(); achieved == 0 && clock.ElapsedMilliseconds < 3000;)
                {
                    Frames(1);
                    System.Threading.Thread.Sleep(1);
                }
                Assert.Equal(SystemState.Initialised, network.State);
                Assert.Equal(1, achieved);

                // Reporting an already completed achievement again does not raise the first-time
                // event a second time.
                GN.ReportAchievement("FirstEnemyKilled");
                Frames(2);
                Assert.Equal(1, achieved);

                // A report the implementation takes answers its caller with success.
                var other = Program.NewAchievement("Other");
                // The private _percent is set directly so the new achievement has progress to
                // report straight to the implementation, without going through the network.
                SceneBuilder.SetField(other, "_percent", 50f);
                var response = new Response_Report();
                other.Report(network.Implementation, response);
                Assert.Equal(CallResult.Success, response.Result);
            }
            finally
            {
                Achievement.AchievementFirstTimeAchieved -= onAchieved;
            }
        }

        [Fact]
        public void LeaderboardsKeepTheBestScoreAndSkipLowOnesAndDebugBuilds()
        {
            var implementation = ScriptableObject.CreateInstance<RecordingNetwork>();
            var network = MakeNetwork(implementation);
            network.Initialize();
            Frames(1);

            // Scores are compared with the stored best before anything is sent, so only
            // improvements reach the implementation, and RecordingNetwork answers each of them
            // synchronously.
            GN.ReportLeaderboardScore("Lowest", 50);
            GN.ReportLeaderboardScore("Lowest", 70);
            GN.ReportLeaderboardScore("Highest", 5);
            GN.ReportLeaderboardScore("Highest", 30);
            GN.ReportLeaderboardScore("Highest", 20);
            Assert.Equal(50, GN.GetLeaderboard("Lowest").Score);
            Assert.Equal(30, GN.GetLeaderboard("Highest").Score);
            // 5 is under the board's minimum of 10 and is not sent; 70 and 20 are not better.
            Assert.Equal(new[] { "score Lowest 50", "score Highest 30" }, implementation.Calls);
            // A score the implementation takes answers its caller with success.
            var other = Program.NewLeaderboard("Other", Leaderboard.LeaderboardType.Higher_Is_Better, 0);
            // _score is set directly so the board can be reported on its own, here to a plain
            // Debug implementation rather than through the network.
            SceneBuilder.SetField(other, "_score", 7L);
            var response = new Response_Report();
            other.Report(ScriptableObject.CreateInstance<GamersNetworkImplementation_Debug>(), response);
            Assert.Equal(CallResult.Success, response.Result);

            // With a Config_Essentials marking a debug build, 10 is not sent even though it beats
            // the stored best of 50 on the lower-is-better board, so the call count stays at two.
            Make<Config_Essentials>("Config", null, ("debugBuild", true));
            GN.ReportLeaderboardScore("Lowest", 10);
            Assert.Equal(2, implementation.Calls.Count);
        }

        [Fact]
        public void ScreensResetAndLogOutOnlyRunWhenTheImplementationSupportsThem()
        {
            var implementation = ScriptableObject.CreateInstance<RecordingNetwork>();
            MakeNetwork(implementation);
            // The features are still at the default value, so the show and reset calls reach
            // nothing and the 60 percent progress is kept.
            GN.ReportAchievement("FirstEnemyKilled", 60f);
            GN.ShowAchievements();
            GN.ResetAchievements();
            Frames(2);
            Assert.Empty(implementation.Calls);
            Assert.Equal(60f, GN.GetAchievement("FirstEnemyKilled").Percent);

            // Once the flags are set, the calls pass through in order. An empty leaderboard id is
            // still forwarded, and the reset sets local progress to -1.
            implementation.Features = GamersNetworkImplementationFeatures.NativeShowAchievements | GamersNetworkImplementationFeatures.NativeShowLeaderboards | GamersNetworkImplementationFeatures.ResetAchievements;
            GN.ShowAchievements();
            GN.ShowLeaderboard("Highest");
            GN.ShowLeaderboard("");
            GN.ResetAchievements();
            Frames(2);
            Assert.Equal(new[] { "show achievements", "show leaderboard Highest", "show leaderboard ", "reset" }, implementation.Calls);
            Assert.Equal(-1f, GN.GetAchievement("FirstEnemyKilled").Percent);

            // The Logout flag is not among the features, so the call leaves the state at
            // Initialised.
            GN.Logout();
            Assert.Equal(SystemState.Initialised, GN.instance.State);
        }

        [Fact]
        public void TheLogInAndLogOutButtonsStartAndStopTheGamersNetwork()
        {
            var network = MakeNetwork(ScriptableObject.CreateInstance<GamersNetworkImplementation_Debug>());
            var logIn = MakeButton<GamersNetwork_LogInButton>();
            var logOut = MakeButton<GamersNetwork_LogOutButton>();
            Frames(3);

            // No UserContext is built in this test; a log-in click brings the network to
            // Initialised within one frame, and a log-out click takes it back to Disabled.
            logIn.onClick.Invoke();
            Frames(1);
            Assert.Equal(SystemState.Initialised, network.State);
            logOut.onClick.Invoke();
            Frames(1);
            Assert.Equal(SystemState.Disabled, network.State);
        }

        /// <summary>
        /// The object is built inactive, so the Unity Button already exists when the CSButton
        /// component's start-up runs on activation. Returns the Unity Button so tests can click it.
        /// </summary>
        private static Button MakeButton<T>() where T : CSButton
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var button = go.AddComponent<Button>();
            SceneBuilder.Add<T>(go);
            go.SetActive(true);
            return button;
        }

        [Fact]
        public void CustomReportablesIgnoreTheEnabledFlagsWaitForTheLogInAndRetryOnlyRetryableFailures()
        {
            Frames(1);
            var user = ScriptableObject.CreateInstance<PendingUser>();
            Make<UserContext>("UserContext", null, ("_implementation", user));
            // Both enabled flags are false, yet the custom reportable is still sent, though
            // nothing is sent before the user log-in completes.
            var network = MakeNetwork(ScriptableObject.CreateInstance<GamersNetworkImplementation_Debug>(), ("_achievementsEnabled", false), ("_leaderboardsEnabled", false));
            network.Initialize();
            Frames(1);
            var reportable = new FlakyReportable();

            GN.ReportCustomReportable(reportable);
            Assert.Equal(0, reportable.Reports);

            user.Pending.User = new User("7", "Player");
            user.Pending.Result = CallResult.Success;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Waits up to three seconds for the two failing reports; the first failure is
            // retryable, so the queue sends the reportable again after the delay.
            for (; reportable.Reports < 2 && clock.ElapsedMilliseconds < 3000; System.Threading.Thread.Sleep(1))
                Frames(1);
            // The second failure cannot be retried: some more retry intervals (10 ms) pass without a report.
            for (clock.Restart(); clock.ElapsedMilliseconds < 100; System.Threading.Thread.Sleep(1))
                Frames(1);
            Assert.Equal(2, reportable.Reports);
        }

        [Fact]
        public void TheGamersNetworkWidgetsShowTheSupportedFeaturesAndTheUsersNameAndPicture()
        {
            Frames(1);
            var user = ScriptableObject.CreateInstance<PendingUser>();
            Make<UserContext>("UserContext", null, ("_implementation", user));
            var implementation = ScriptableObject.CreateInstance<RecordingNetwork>();
            implementation.Features = GamersNetworkImplementationFeatures.NativeShowAchievements | GamersNetworkImplementationFeatures.Logout;
            var network = MakeNetwork(implementation);
            var userBinding = Make<GamersNetwork_UserBinding>("User");
            const GamersNetworkImplementationFeatures leaderboardsOrLogout = GamersNetworkImplementationFeatures.NativeShowLeaderboards | GamersNetworkImplementationFeatures.Logout;
            // After the log-in, in this order, the widgets are expected as follows: achievements
            // shown; leaderboards hidden because native leaderboards UI is unsupported;
            // leaderboards with that check off shown; any-flag match shown through Logout;
            // all-flags match hidden because NativeShowLeaderboards is missing; DisplayName shown;
            // UserPic hidden because the user lists only DisplayName.
            var shown = new[]
            {
                Widget<GamersNetwork_AchievementsEnabledVisibility>(),
                Widget<GamersNetwork_LeaderboardsEnabledVisibility>(),
                Widget<GamersNetwork_LeaderboardsEnabledVisibility>(("checkIfNativeLeaderboardsUI", false)),
                Widget<GamersNetwork_SupportedFeatureVisibility>(("visibleOn", leaderboardsOrLogout)),
                Widget<GamersNetwork_SupportedFeatureVisibility>(("visibleOn", leaderboardsOrLogout), ("allFlagsMustMatch", true)),
                Widget<GamersNetwork_UserBinding_SupportedFeatureVisibility>(("visibleOn", User.UserFeatures.DisplayName)),
                Widget<GamersNetwork_UserBinding_SupportedFeatureVisibility>(("visibleOn", User.UserFeatures.UserPic)),
            };
            var name = MakeWith<GamersNetwork_UserNameText>("Name", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
            // A 1x1 placeholder sprite that the avatar binding shows until a user with a picture
            // arrives.
            var placeholder = Sprite.Create(new Texture2D(1, 1, TextureFormat.RGBA32, false), new Rect(0, 0, 1, 1), Vector2.zero);
            var avatar = Make<GamersNetwork_UserToUserImageSpriteBinding>("Avatar", null, ("placeholder", placeholder));
            Frames(2);
            // Before the log-in every widget is hidden, with no name and the placeholder picture.
            Assert.All(shown, child => Assert.False(child.activeSelf));
            Assert.Equal("", name.text);
            Assert.Same(placeholder, avatar.Data);

            network.Initialize();
            // The user brings a 4x4 picture but lists only the DisplayName feature.
            var picture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            user.Pending.User = new User("7", "Player", picture, User.UserFeatures.DisplayName);
            user.Pending.Result = CallResult.Success;
            Frames(3);
            Assert.Equal(SystemState.Initialised, network.State);
            Assert.Equal(new[] { true, false, true, true, false, true, false }, shown.Select(child => child.activeSelf));
            Assert.Same(user.Pending.User, userBinding.Data);
            Assert.Equal("Player", name.text);
            // The avatar sprite wraps the user's texture over its full 4x4 rect.
            var sprite = avatar.Data;
            Assert.Same(picture, sprite.texture);
            Assert.Equal(new Rect(0, 0, 4, 4), sprite.rect);

            // A new picture gets a new sprite and the old one is destroyed.
            userBinding.Data.UserPic = new Texture2D(8, 8, TextureFormat.RGBA32, false);
            Frames(2);
            Assert.Equal(8, avatar.Data.texture.width);
            // Unity's overloaded == is true for a destroyed object, which is how the old sprite's
            // destruction is checked.
            Assert.True(sprite == null);
        }

        /// <summary>
        /// A visibility widget on a new object; returns the child it shows or hides.
        /// </summary>
        private static GameObject Widget<T>(params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            // Built inactive so that the fields are set and the child exists before the component
            // starts; the component then shows or hides the child, not its own object.
            go.SetActive(false);
            var child = SceneBuilder.Child(go, "child");
            SceneBuilder.Add<T>(go, fields);
            go.SetActive(true);
            return child;
        }

        [Fact]
        public void PS5ActivitiesThatSendNothingEndTheirReport()
        {
            var ps5 = ScriptableObject.CreateInstance<GamersNetworkImplementation_PS5>();
            // Abandoning sends nothing (not implemented): the report ends with success.
            var abandoned = new ZALVETIA.GamersNetwork.PS5.Activities.Activity { State = ZALVETIA.GamersNetwork.PS5.Activities.Activity.ActivityState.Abandoned };
            var response = new Response_Report();
            // A bare PS5 implementation instance is enough here: in both cases the report ends
            // without anything being sent.
            abandoned.Report(ps5, response);
            Assert.Equal(CallResult.Success, response.Result);
            Assert.False(abandoned.IsReporting);

            // A new outcome of an activity not started is refused for good, and the activity is not left reporting.
            var notStarted = new ZALVETIA.GamersNetwork.PS5.Activities.Activity { Outcome = GamersNetworkImplementation_PS5.ActivityOutcome.FAILED };
            response = new Response_Report();
            notStarted.Report(ps5, response);
            Assert.Equal(CallResult.Failed, response.Result);
            Assert.False(response.CanRetry);
            Assert.False(notStarted.IsReporting);
        }

        [Fact]
        public void TheStartSceneBringsUpItsPlatformServices()
        {
            // Thirty frames let the start scene's systems finish start-up. The user context has no
            // backend and so becomes UnInitializable, yet the file system still reaches
            // Operational.
            Program.BuildStartScene().Load();
            Frames(30);

            Assert.Equal(SystemState.UnInitializable, UnityEngine.Object.FindObjectOfType<UserContext>().State);
            Assert.Equal(SystemState.Operational, UnityEngine.Object.FindObjectOfType<FS>().State);
            // The gamer network waits for a log-in.
            Assert.Equal(SystemState.Disabled, UnityEngine.Object.FindObjectOfType<GN>().State);
        }
    }
}
