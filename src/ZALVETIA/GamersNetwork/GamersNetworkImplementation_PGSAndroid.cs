/*
 * Google Play Games Services implementation keyed as GPGS while showing a longer display name, so
 * the remote-id dictionaries must use the short key. It advertises native achievement and
 * leaderboard display, user information and logout. Every overridden method sets Failed before
 * returning, and PlayerAuthenticated is always false. Two Inspector settings, a stored-key
 * constant and private helper types for autostart state and per-achievement step data sit
 * alongside.
 */
using ZALVETIA.Essentials;
using ZALVETIA.UserHandling;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZALVETIA.GamersNetwork
{
	public class GamersNetworkImplementation_PGSAndroid : GamersNetworkImplementationBase
	{
		private const string PGS_IMPLEMENTATION_ID = "GPGS";

		private const string DISPLAY_NAME = "Google Play Games Services";

		private const string autostartSettingRegistryKey = "GN_GPGS_AUTOSTART";
	
		private int loadTries;

		private Response_Initialize response_Initialize;
		[SerializeField]
		private bool trySilentLogin = true;
		[SerializeField]
		private bool initializeOnFirstStart = true;
		
		public override string ImplementationId => PGS_IMPLEMENTATION_ID;

		public override string DisplayName => DISPLAY_NAME;
		public override GamersNetworkImplementationFeatures SupportedFeatures => GamersNetworkImplementationFeatures.NativeShowAchievements | GamersNetworkImplementationFeatures.NativeShowLeaderboards | GamersNetworkImplementationFeatures.UserInformation | GamersNetworkImplementationFeatures.Logout;

		public bool PlayerAuthenticated => false;
		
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
		
		public override void ReportLeaderboardScore(string remoteLeaderboardId, long score, Response response)
		{
			response.Result = CallResult.Failed;
		}


		/// <summary>
		/// Undefined is the first member, so a default-initialized value reads as Undefined rather
		/// than Start.
		/// </summary>
		private enum AutostartState
		{
			Undefined,
			Start,
			DontStart
		}

		/// <summary>
		/// The constructor sets Valid to true, so a default(AdditionalAchievementData) or an
		/// unfilled array slot reads as not valid with zero steps.
		/// </summary>
		private struct AdditionalAchievementData
		{
			public bool Valid { get; }
			public AchievementType Type { get; }
			public int Steps { get; }

			/// <summary>
			/// ReportedSteps is the only property that stays settable after construction, and only
			/// from within this assembly.
			/// </summary>
			public int ReportedSteps { get; internal set; }

			public AdditionalAchievementData(AchievementType type, int numSteps, int curReportedSteps)
			{
				Valid = true;
				Type = type;
				Steps = numSteps;
				ReportedSteps = curReportedSteps;
			}

			public enum AchievementType
			{
				standard, incremental
			}
		}

	}
}
