using ZALVETIA.Essentials;
using ZALVETIA.UserHandling;

namespace ZALVETIA.GamersNetwork
{
    /// <summary>
    /// Callers should check SupportedFeatures before calling the optional Reset and Show methods,
    /// since implementations may throw for them.
    /// </summary>
    public interface IGamersNetworkImplementation
    {
        /// <summary>
        /// IMPORTANT: This string needs to be the same on every platform!
        /// <br/>e.g. Game Center, GOG, Steam, ... 
        /// </summary>
        string ImplementationId { get; }
        /// <summary>
        /// This string is used when showing something in UI
        /// <br/>e.g. Game Center, GOG Galaxy, Steam, ...
        /// </summary>
        string DisplayName { get; }
        void Initialize(bool userAction, Response_Initialize response);
        void DeInitialize(Response response);
        void LoadAchievements(Response_Achievements response);
        void ReportAchievement(string remoteAchievementId, float progress, Response response);
        /// <summary>
        /// Resets Achievements of user
        /// <b>Only use for debugging or for testing in a DEBUG build.</b>
        /// </summary>
        /// <param name="response"></param>
        void ResetAchievements(Response response);
        void ShowAchievements(Response response);
        /// <summary>
        /// Shows Leaderboard for user with an optional given remote leaderboard id
        /// </summary>
        /// <param name="response"></param>
        void ShowLeaderboard(string remoteLeaderboardId, Response response);
        void ReportLeaderboardScore(string remoteLeaderboardId, long score, Response response);
        GamersNetworkImplementationFeatures SupportedFeatures { get; }

        /// <summary>
        /// Represents the user that is currently logged in to the implementation, or null if no user is logged in
        /// <br/>The user instance corresponds to the <see cref="UserContext"/> internal user (given via <see cref="UserContext.CurrentUser"/>)
        /// </summary>
        User User { get; }
    }
    /// <summary>
    /// Defines what an implementation can and cant do
    /// </summary>
    [System.Flags, GraphQLEnum(GraphQLType.Scalar)]
    public enum GamersNetworkImplementationFeatures
    {
        /// <summary>
        /// If set, no feature is supported
        /// </summary>
        Undefined = 0x0,
        /// <summary>
        /// Enables the <see cref="GamersNetwork.Logout"/>, so their is no user logged in
        /// <br/>For this, the method <see cref="IGamersNetworkImplementation.DeInitialize"/> has to be implemented as well.
        /// </summary>
        Logout = 0x1,
        /// <summary>
        /// Shows native achievements of implementation platform
        /// <br/>For this, the method <see cref="IGamersNetworkImplementation.ShowAchievements"/> has to be implemented as well.
        /// </summary>
        NativeShowAchievements = 0x2,
        /// <summary>
        /// Gates ResetAchievements.
        /// </summary>
        ResetAchievements = 0x4,
        /// <summary>
        /// Gates ShowLeaderboard.
        /// </summary>
        NativeShowLeaderboards = 0x8,
        /// <summary>
        /// Indicates the implementation can supply the User property.
        /// </summary>
        UserInformation = 0x10,
    }
}
