/*
 * Tracks one leaderboard's best local score and submits it to a gamer-network implementation under
 * the remote id mapped to that implementation's ImplementationId. The Score setter keeps only
 * improvements according to LeaderboardType. Report sends Score when it differs from RemoteScore,
 * no report is running, it reaches minReportScore and the build is not a debug build. Results go
 * into the caller's Response_Report, and Reset waits for a running report before clearing state.
 */
using System;
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using ZALVETIA.UserHandling;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZALVETIA.GamersNetwork
{
	[Serializable]
	public class Leaderboard : DependencyObject, IReportable
	{
		/// <summary>
		/// The explicit values matter because Unity serializes enum fields as integers, so
		/// renumbering would flip the type of leaderboards already saved.
		/// </summary>
		public enum LeaderboardType
		{
			Lowest_Is_Better    = 0,
			Higher_Is_Better    = 1
		}

		[SerializeField]
		private string _leaderboardId;
		[SerializeField]
		private LeaderboardType leaderboardType;
		[SerializeField, Tooltip("Min Value of Score Property for system to report a leaderboard score. when Lower_Is_Better this can also be used to prevent accidental Highscores during development or cheats")]
		private int minReportScore;
		
		[SerializeField]
		private SerializableStringDictionary remoteLeaderboardIds;
		
		/// <summary>
		/// Set when the remote id is missing and kept until Reset, making every later Report fail
		/// with CanRetry false.
		/// </summary>
		private bool invalid;

		public string LeaderboardId => _leaderboardId;

		internal bool GetRemoteLeaderboardIdOfImplementation(IGamersNetworkImplementation implementation, out string remoteLeaderboardId)
		{
			return remoteLeaderboardIds.TryGetString(implementation.ImplementationId, out remoteLeaderboardId) &&
				!string.IsNullOrWhiteSpace(remoteLeaderboardId);
		}

		private long _score = -1;
		public long Score
		{
			get => _score;
			internal set
			{
				// only set the score if its higher than the previous. it SHOULD not matter because the remote score implementation also has to do this check but just to be safe
				if (leaderboardType == LeaderboardType.Higher_Is_Better && value < _score)
					return;
				
				// -1 marks an unset score, so the first value is always accepted even though lower
				// is better: 120 is kept, then 90 replaces it, and a later 100 is ignored.
				if (	leaderboardType == LeaderboardType.Lowest_Is_Better 
					&&	_score 			!= -1 
					&&  value 			> _score)
					return;
				_score = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Starts at -1 like _score, so an untouched leaderboard matches it and Report skips it
		/// with OK.
		/// </summary>
		internal long RemoteScore { get; set; } = -1;
		public bool IsReporting { get; private set; }
		
		public async void Report(IGamersNetworkImplementation implementation, Response_Report response)
		{
			if (invalid)
			{
				response.CanRetry = false;
				response.Result = CallResult.Failed;
				return;
			}

			// since score is internal we just need to check if we have a remote id
			if (!GetRemoteLeaderboardIdOfImplementation(implementation, out var remoteLeaderboardId))
			{
				Debug.LogError($"[GamersNetworkLeaderboard] Leaderboard with id {LeaderboardId.Quoted()} has no remoteLeaderboardId defined for implementation {implementation.ImplementationId.Quoted()}!");
				invalid = true;
				response.CanRetry = false;
				response.Result = CallResult.Failed;
				return;
			}

			if (Score == RemoteScore)
			{
				if(GamersNetwork.DebugLog)
					Debug.Log($"[GamersNetworkAchievement] Skipped reporting leaderboard with id {LeaderboardId.Quoted()} and score {Score.Quoted()} because Score == RemoteScore.");
				response.Result = CallResult.OK;
				return;
			}
			
			if (IsReporting)
			{
				Debug.LogError($"[GamersNetworkLeaderboard] Trying to report score to leaderboard {LeaderboardId} which already gets reported!");
				response.CanRetry = false;
				response.Result = CallResult.Failed;
				return;
			}

			// Below-minimum scores return OK without setting RemoteScore, so every later Report
			// checks them again rather than treating them as sent.
			if (Score < minReportScore)
			{
				response.Result = CallResult.OK;
				return;
			}
			
			IsReporting = true;
			var reportResponse = new Response();
			var reportingValue = Score;
			if(GamersNetwork.DebugLog)
				Debug.Log($"[GamersNetworkLeaderboard] Reporting leaderboard with id {LeaderboardId.Quoted()} and score {Score.Quoted()} to implementation {implementation.Quoted()}");
			// Debug builds stop here with OK and RemoteScore unchanged, so each later Report
			// reaches this point again.
			if (Config_Essentials.DebugBuild)
			{
				Debug.Log("[GamersNetworkLeaderboard] Reporting leaderboard is disabled in DEBUG build!");
				IsReporting = false;
				response.Result = CallResult.OK;
				return;
			}
			
			implementation.ReportLeaderboardScore(remoteLeaderboardId, reportingValue, reportResponse);
			await reportResponse;
			if (reportResponse.Result == CallResult.Failed)
			{
				response.CanRetry = true;
				response.Result = CallResult.Failed;
			}
			else
			{
				RemoteScore = reportingValue;
				response.Result = CallResult.OK;
			}

			IsReporting = false;
		}

		public async void Reset()
		{
			while (IsReporting)
				await Task.Yield();
			_score = -1;
			RemoteScore = -1;
			invalid = false;
			SetChanged();
		}
		
		/// <summary>
		/// Uses the indexer directly, without the blank check that
		/// GetRemoteLeaderboardIdOfImplementation applies.
		/// </summary>
		internal string GetRemoteId(IGamersNetworkImplementation implementation)
		{
			return remoteLeaderboardIds[implementation.ImplementationId];
		}
	}
}
