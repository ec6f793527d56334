/*
 * Epic implementation whose id doubles as its display name and as the key Achievement and
 * Leaderboard look up remote ids under. It advertises only UserInformation. Initialize,
 * LoadAchievements and both report methods complete their response as Failed before returning, so
 * an awaiting Achievement or Leaderboard report sees a retryable failure, while DeInitialize
 * completes OK.
 */
using ZALVETIA.Essentials;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZALVETIA.GamersNetwork
{
	public class GamersNetworkImplementation_Epic : GamersNetworkImplementationBase
	{
		private const string EPIC_IMPLEMENTATION_ID = "Epic";

		public override string ImplementationId => EPIC_IMPLEMENTATION_ID;
		
		public override string DisplayName => EPIC_IMPLEMENTATION_ID;

		public override GamersNetworkImplementationFeatures SupportedFeatures => GamersNetworkImplementationFeatures.UserInformation;
		
		public override void Initialize(bool userAction, Response_Initialize response)
		{
			response.Result = CallResult.Failed;
		}

		public override void DeInitialize(Response response)
		{
			response.Result = CallResult.OK;
		}
		
		public override void LoadAchievements(Response_Achievements response)
		{
			response.Result = CallResult.Failed;
		}
		
		public override void ReportAchievement(string remoteAchievementId, float progress, Response response)
		{
			response.Result = CallResult.Failed;
		}
		
		public override void ReportLeaderboardScore(string remoteLeaderboardId, long score, Response response)
		{
			response.Result = CallResult.Failed;
		}
	}
}
