/*
 * Game Center implementation advertising achievement reset, native achievement and leaderboard
 * display, and user information. It overrides all three optional methods, so none of them reach
 * the base's NotSupportedException. Every method sets its response to Failed before returning.
 */
using ZALVETIA.Essentials;
using ZALVETIA.UserHandling;
using UnityEngine;

namespace ZALVETIA.GamersNetwork
{
	public class GamersNetworkImplementation_GameCenter : GamersNetworkImplementationBase
	{
		private const string DISPLAY_NAME = "Game Center";
		/// <summary>
		/// Serialized so each asset can change its id in the Inspector; this value is what
		/// Achievement and Leaderboard look up their remote ids under.
		/// </summary>
		[SerializeField]
		private string implementationId = "GameCenter";

		public override string ImplementationId => implementationId;
		/// <summary>
		/// The display name is a fixed constant independent of the configurable id, so renaming the
		/// id leaves the UI text unchanged.
		/// </summary>
		public override string DisplayName => DISPLAY_NAME;
		public override GamersNetworkImplementationFeatures SupportedFeatures => GamersNetworkImplementationFeatures.ResetAchievements | GamersNetworkImplementationFeatures.NativeShowAchievements | GamersNetworkImplementationFeatures.NativeShowLeaderboards | GamersNetworkImplementationFeatures.UserInformation;

		public override async void Initialize(bool userAction, Response_Initialize response)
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

		public override void ReportLeaderboardScore(string remoteLeaderboardId, long score, Response response)
		{
			response.Result = CallResult.Failed;
		}
		
		#region Additional Features
		public override void ResetAchievements(Response response)
		{
			response.Result = CallResult.Failed;
		}

		public override void ShowAchievements(Response response)
		{
			response.Result = CallResult.Failed;
		}

		public override void ShowLeaderboard(string remoteLeaderboardId, Response response)
		{
			response.Result = CallResult.Failed;
		}
		#endregion
	}
}
