/*
 * PS5 implementation whose id doubles as its display name and as the remote-id key, advertising
 * native achievement and leaderboard display. Alongside the interface methods it exposes activity
 * calls taking an ActivityOutcome, which are reachable only through this concrete type.
 * DeInitialize completes OK, while Initialize, LoadAchievements and ReportAchievement complete as
 * Failed.
 */
using ZALVETIA.Essentials;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZALVETIA.GamersNetwork
{
	public class GamersNetworkImplementation_PS5 : GamersNetworkImplementationBase
	{
		private const string PS5_IMPLEMENTATION_ID = "PS5";

		public override string ImplementationId => PS5_IMPLEMENTATION_ID;

		public override string DisplayName => PS5_IMPLEMENTATION_ID;

		public override GamersNetworkImplementationFeatures SupportedFeatures => GamersNetworkImplementationFeatures.NativeShowAchievements | GamersNetworkImplementationFeatures.NativeShowLeaderboards;
		#region Activities
		public enum ActivityOutcome
		{
			COMPLETED,
			ABANDONED,
			FAILED
		}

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

		public void StartActivity(string activityId, Response response)
		{
		}

		public void EndActivity(string activityId, ActivityOutcome outcome, Response response)
		{
		}

		public void ResetActivities(Response response)
		{
		}
		#endregion
		/// <summary>
		/// Throws NotSupportedException rather than completing the response, so a non-debug
		/// Leaderboard.Report whose score meets the minimum raises it at this call.
		/// </summary>
		public override void ReportLeaderboardScore(string remoteLeaderboardId, long score, Response response)
		{
			throw new System.NotSupportedException();
		}
	}
}
