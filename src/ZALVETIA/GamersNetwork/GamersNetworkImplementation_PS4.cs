/*
 * PS4 implementation whose id doubles as its display name and as the remote-id key. DeInitialize
 * completes OK, while Initialize, LoadAchievements and both report methods set Failed before
 * returning, so a report awaiting them sees a retryable failure.
 */
using ZALVETIA.Essentials;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZALVETIA.GamersNetwork
{
	public class GamersNetworkImplementation_PS4 : GamersNetworkImplementationBase
	{
		private const string PS4_IMPLEMENTATION_ID = "PS4";

		public override string ImplementationId => PS4_IMPLEMENTATION_ID;

		public override string DisplayName => PS4_IMPLEMENTATION_ID;

		/// <summary>
		/// Like PS5, it leaves out UserInformation, which the other implementations here set.
		/// </summary>
		public override GamersNetworkImplementationFeatures SupportedFeatures => GamersNetworkImplementationFeatures.NativeShowAchievements;

		public override void DeInitialize(Response response)
		{
			response.Result = CallResult.OK;
		}

		public override void Initialize(bool userAction, Response_Initialize response)
		{
			response.Result = CallResult.Failed;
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
