/*
 * GDK implementation advertising native achievement display and user information, whose id doubles
 * as its display name and as the remote-id key. Every method here, including the ShowAchievements
 * override, sets its response to Failed synchronously.
 */
using ZALVETIA.Essentials;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZALVETIA.GamersNetwork
{
	public class GamersNetworkImplementation_GDK : GamersNetworkImplementationBase
	{
		private const string GDK_IMPLEMENTATION_ID = "GDK";

		public override string ImplementationId => GDK_IMPLEMENTATION_ID;
		
		public override string DisplayName => GDK_IMPLEMENTATION_ID;

		/// <summary>
		/// Only ShowAchievements is overridden from the optional set, so ShowLeaderboard and
		/// ResetAchievements still throw from the base.
		/// </summary>
		public override GamersNetworkImplementationFeatures SupportedFeatures => GamersNetworkImplementationFeatures.NativeShowAchievements | GamersNetworkImplementationFeatures.UserInformation;
		
		public override void Initialize(bool userAction, Response_Initialize response)
		{
			response.Result = CallResult.Failed;
		}

		public override void DeInitialize(Response response)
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
		public override void ShowAchievements(Response response)
		{
			response.Result = CallResult.Failed;
		}
		
		public override void ReportLeaderboardScore(string remoteLeaderboardId, long score, Response response)
		{
			response.Result = CallResult.Failed;
		}
		
		/// <summary>
		/// ReportCustomPayload and SetRichPresence are not on IGamersNetworkImplementation, so
		/// callers need this concrete type to reach them; both complete as Failed.
		/// </summary>
		public void ReportCustomPayload(string eventName, string payloadJson, Response response)
		{
			response.Result = CallResult.Failed;
		}

		public void SetRichPresence(string presenceName, Response response)
		{
			response.Result = CallResult.Failed;
		}
	}
}
