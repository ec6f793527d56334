/*
 * Tracks one achievement's local progress and sends it to a gamer-network implementation. The
 * shared achievement id maps to each implementation's remote id through a dictionary keyed by
 * ImplementationId. Percent only moves upward, while RemotePercent holds the last value the remote
 * side accepted. Report sends Percent only when the two differ and no report is in flight. Report
 * fills the caller's Response_Report instead of returning a result, and Reset waits for any
 * running report before clearing all state.
 */
using ZALVETIA.Essentials;
using System;
using System.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZALVETIA.GamersNetwork
{
	[Serializable]
	public class Achievement : DependencyObject, IReportable
	{
		[SerializeField]
		private string _achievementId;
		[SerializeField]
		private SerializableStringDictionary remoteAchievementIds;

		/// <summary>
		/// Set once the first-time event has fired, or when the remote side already holds 100, so
		/// AchievementFirstTimeAchieved fires at most once per achievement until Reset clears it.
		/// </summary>
		private bool firstTimeAchievedCalled;
		/// <summary>
		/// Stays set after a missing remote id is found, so every later Report fails at once with
		/// CanRetry false until Reset.
		/// </summary>
		private bool invalid;

		/// <summary>
		/// Static and argument-free, so it is shared by every Achievement and subscribers aren't
		/// told which one completed.
		/// </summary>
		public static event Action AchievementFirstTimeAchieved;
		
		public string AchievementId => _achievementId;

		internal bool IsAchievementOfImplementation(IGamersNetworkImplementation implementation, string remoteAchievementId)
		{
			return remoteAchievementIds[implementation.ImplementationId] == remoteAchievementId;
		}

		internal bool GetRemoteAchievementIdOfImplementation(IGamersNetworkImplementation implementation, out string remoteAchievementId)
		{
			return remoteAchievementIds.TryGetString(implementation.ImplementationId, out remoteAchievementId) &&
				!string.IsNullOrWhiteSpace(remoteAchievementId);
		}

		private float _percent = -1;
		public float Percent
		{
			get => _percent;
			internal set
			{
				// Lower values are ignored so progress never goes back: 40 then 30 leaves 40,
				// while an equal value still raises SetChanged.
				if(value < _percent)
					return;
				_percent = value;
				SetChanged();
			}
		}

		internal float RemotePercent { get; set; }
		public bool IsReporting { get; private set; }
		
		public async void Report(IGamersNetworkImplementation implementation, Response_Report response)
		{
			if(RemotePercent == 100)
				firstTimeAchievedCalled = true;

			if (invalid)
			{
				response.CanRetry = false;
				response.Result = CallResult.Failed;
				return;
			}
			
			// since percent is internal we just need to check if we have a remote id
			if (!GetRemoteAchievementIdOfImplementation(implementation, out var remoteAchievementId))
			{
				Debug.LogError($"[GamersNetworkAchievement] Achievement with id {AchievementId.Quoted()} has no remoteAchievementId defined for implementation {implementation.ImplementationId.Quoted()}!");
				invalid = true;
				response.CanRetry = false;
				response.Result = CallResult.Failed;
				return;
			}

			if (Percent == RemotePercent)
			{
				if(GamersNetwork.DebugLog)
					Debug.Log($"[GamersNetworkAchievement] Skipped reporting achievement with id {AchievementId.Quoted()} because Percent == RemotePercent!");
				response.Result = CallResult.OK;
				return;
			}

			if (IsReporting)
			{
				Debug.LogError($"[GamersNetworkAchievement] Trying to report achievement {AchievementId.Quoted()} which already gets reported!");
				response.CanRetry = false;
				response.Result = CallResult.Failed;
				return;
			}

			if(Percent == 100 && !firstTimeAchievedCalled)
			{
				firstTimeAchievedCalled = true;
				AchievementFirstTimeAchieved?.Invoke();
			}

			IsReporting = true;
			var reportResponse = new Response();
			// Captured before the await so a Percent rise during the call isn't recorded as sent:
			// 50 goes out, Percent becomes 80, RemotePercent is set to 50 and the next Report
			// sends 80.
			var reportingValue = Percent;
			if(GamersNetwork.DebugLog)
				Debug.Log($"[GamersNetworkAchievement] Reporting achievement {AchievementId.Quoted()} - ({reportingValue}%) to implementation {implementation.Quoted()}");
			implementation.ReportAchievement(remoteAchievementId, reportingValue, reportResponse);
			await reportResponse;
			if (reportResponse.Result == CallResult.Failed)
			{
				response.CanRetry = true;
				response.Result = CallResult.Failed;
			}
			else
			{
				RemotePercent = reportingValue;
				response.Result = CallResult.OK;
			}

			IsReporting = false;
		}

		public async void Reset()
		{
			while (IsReporting)
				await Task.Yield();
			_percent = -1;
			RemotePercent = 0;
			firstTimeAchievedCalled = false;
			invalid = false;
			SetChanged();
		}
	}
}
