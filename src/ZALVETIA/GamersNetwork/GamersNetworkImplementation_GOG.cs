/*
 * GOG implementation whose id doubles as its display name and as the remote-id key for
 * achievements and leaderboards. It advertises ResetAchievements and UserInformation. DeInitialize
 * completes OK, while Initialize, LoadAchievements and both report methods complete as Failed.
 */
using ZALVETIA.Essentials;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZALVETIA.GamersNetwork
{
	public class GamersNetworkImplementation_GOG : GamersNetworkImplementationBase
	{
		/// <summary>
		/// Public, unlike the other implementations' id constants, so code outside this class can
		/// name the GOG key without an instance.
		/// </summary>
		public const string GOG_IMPLEMENTATION_ID = "GOG";

		public override string ImplementationId => GOG_IMPLEMENTATION_ID;
		
		public override string DisplayName => GOG_IMPLEMENTATION_ID;

		public override GamersNetworkImplementationFeatures SupportedFeatures => GamersNetworkImplementationFeatures.ResetAchievements | GamersNetworkImplementationFeatures.UserInformation;
		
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
