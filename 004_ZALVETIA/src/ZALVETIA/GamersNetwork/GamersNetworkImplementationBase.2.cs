using ZALVETIA.Essentials;
using ZALVETIA.UserHandling;
using UnityEngine;
using UnityEngine.Events;

namespace ZALVETIA.GamersNetwork
{
    /// <summary>
    /// Flags to describe the supported features of an GamersNetworkImplementation.
    /// </summary>
    [System.Flags]
    public enum GamersNetworkImplementationFeatures
    {
        /// <summary>
        /// All bits set, so it includes every current and future flag; each other member must stay
        /// a distinct single bit.
        /// </summary>
        Everything = -1,
        ResetAchievements = 1 << 0,
        NativeShowAchievements = 1 << 1,
        NativeShowLeaderboards = 1 << 2,
        UserInformation = 1 << 3,
        Logout = 1 << 4
    }

    /// <summary>
    /// Interface for an GamersNetworkImplementation (e.g. Steam, PSN)
    /// </summary>
    public interface IGamersNetworkImplementation
    {
        string ImplementationId { get; }
        string DisplayName { get; }
        User User { get; }
        GamersNetworkImplementationFeatures SupportedFeatures { get; }

        void Initialize(bool userAction, Response_Initialize response);
        void DeInitialize(Response response);
        void LoadAchievements(Response_Achievements response);
        void ReportAchievement(string remoteAchievementId, float progress, Response response);
        void ResetAchievements(Response response);
        void ShowAchievements(Response response);
        void ShowLeaderboard(string remoteLeaderboardId, Response response);
        /// <summary>
        /// Score is a long, but the Steam backend truncates it to int.
        /// </summary>
        void ReportLeaderboardScore(string remoteLeaderboardId, long score, Response response);
    }

    /// <summary>
    /// Interface for GamersNetwork reportable data.
    /// </summary>
    public interface IReportable
    {
        bool IsReporting { get; }

        /// <summary>
        /// Implementations skip the send when nothing changed since the last success, and a failed
        /// send sets CanRetry so the caller may resend.
        /// </summary>
        void Report(IGamersNetworkImplementation implementation, Response_Report response);

        /// <summary>
        /// Waits for any running report to finish before clearing local and remote values, so a
        /// late result cannot restore old state.
        /// </summary>
        void Reset();
    }
}
