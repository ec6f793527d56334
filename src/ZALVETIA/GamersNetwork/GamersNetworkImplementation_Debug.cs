/*
 * A gamers network implementation identified as "Debug" whose every operation sets its response to
 * Success at once, without doing any other work.
 */
using ZALVETIA.Essentials;
using ZALVETIA.UserHandling;

namespace ZALVETIA.GamersNetwork
{
    public class GamersNetworkImplementation_Debug : GamersNetworkImplementationBase
    {
        public const string DEBUG_IMPLEMENTATION_ID  = "Debug";
        public const string DISPLAY_NAME             = "GamersNetwork Debug Implementation";

        public override string ImplementationId
        {
            get
            {
                return DEBUG_IMPLEMENTATION_ID;
            }
        }

        public override string DisplayName
        {
            get
            {
                return DISPLAY_NAME;
            }
        }

        /// <summary>
        /// Succeeds whatever userAction holds.
        /// </summary>
        public override void Initialize(bool userAction, Response_Initialize response)
        {
            response.Result = CallResult.Success;
        }

        /// <summary>
        /// DeInitialize, LoadAchievements and the report calls below ignore their arguments and
        /// only set Result to Success. No achievements are put into the achievements response.
        /// </summary>
        public override void DeInitialize(Response response)
        {
            response.Result = CallResult.Success;
        }

        public override void LoadAchievements(Response_Achievements response)
        {
            response.Result = CallResult.Success;
        }
        
        /// <summary>
        /// Any id, progress or score is accepted, including null ids, since none of the arguments
        /// is ever read.
        /// </summary>
        public override void ReportAchievement(string remoteAchievementId, float progress, Response response)
        {
            response.Result = CallResult.Success;
        }
        
        public override void ReportLeaderboardScore(string remoteLeaderboardId, long score, Response response)
        {
            response.Result = CallResult.Success;
        }
    }
}
