/*
 * Forwards achievement progress, leaderboard scores and custom reportable items to one configured
 * platform implementation, and opens that implementation's native achievement and leaderboard
 * views. Initialisation runs as a state machine: it waits for the user context, asks the
 * implementation to log in, merges remote achievement progress and, on success, starts a
 * background loop that re-sends whatever sits in a shared report queue every few seconds. Items
 * reported while initialising, while a previous send of the same item is still running, or after a
 * retryable failure go into that queue. The show and reset calls await initialisation first, while
 * Logout and DeInitialize cancel the loop and return the state to Disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;
using ZALVETIA.UserHandling;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using TooltipAttribute = UnityEngine.TooltipAttribute;

namespace ZALVETIA.GamersNetwork
{
	public class GamersNetwork: SingletonSystem<GamersNetwork>
	{
		/// <summary>
		/// The loop truncates this to whole milliseconds, so 3 becomes 3000 ms and 2.5 becomes 2500
		/// ms.
		/// </summary>
		[SerializeField][Tooltip("Interval in seconds which the delayed queue will run to try to report data again after failure.")]
		float delayedQueueDeltaTime = 3f;

		/// <summary>
		/// When left empty, initialisation ends in Unavailable, after which InitializeAsync returns
		/// at once and the initialised-only paths do nothing.
		/// </summary>
		[SerializeField] private GamersNetworkImplementationBase _implementation;
		[SerializeField] private bool _leaderboardsEnabled = true;
		[SerializeField] private bool _achievementsEnabled = true;

		/// <summary>
		/// Lookups by id use FirstOrDefault over these arrays, so with duplicate ids only the first
		/// entry is ever used.
		/// </summary>
		[SerializeField] private Leaderboard[] _leaderboards;
		[SerializeField] private Achievement[] _achievements;
		
		/// <summary>
		/// Shared by every report path and the retry loop; each enqueue is guarded by a Contains
		/// check so an item sits in the queue at most once.
		/// </summary>
		readonly Queue<IReportable> reportQueue = new Queue<IReportable>();

		/// <summary>
		/// The retry loop gets this source as a parameter, so cancelling an older source stops only
		/// its own loop even after the field is replaced.
		/// </summary>
		CancellationTokenSource cts;

		public GamersNetworkImplementationBase Implementation => _implementation;
		public bool LeaderboardsEnabled => _leaderboardsEnabled;
		public bool AchievementsEnabled => _achievementsEnabled;
		public Leaderboard[] Leaderboards => _leaderboards;
		public Achievement[] Achievements => _achievements;
		
		
		/// <summary>
		/// Being async void, callers cannot await completion; code that needs the finished state
		/// awaits InitializeAsync instead, as the show and reset methods do.
		/// </summary>
		protected override async void Initialize(bool userAction)
		{
			await InitializeAsync(userAction);
		}

		protected override IEnumerable AwakeEx()
		{
			yield break;
		}

		/// <summary>
		/// Safe to call repeatedly: Initialised and Unavailable return at once, and a call made
		/// during Initialising waits for the running attempt instead of starting another.
		/// </summary>
		async Task InitializeAsync(bool userAction = false)
		{
			switch (State)
			{
				case SystemState.Unavailable:
				case SystemState.Initialised:
					return;
				
				case SystemState.Disabled:
					// Set before the first await so re-entrant calls take the waiting branch and
					// report calls queue their items instead of sending them.
					State = SystemState.Initialising;
					
					//Impl null => not available
					if (_implementation == null)
					{
						State = SystemState.Unavailable;
						return;
					}

					// Polls once per frame until the user context leaves Initialising, so the
					// implementation only logs in once the user is known.
					if (UserContext.DoesSingletonInstanceExist())
					{
						UserContext.instance.Initialize();
						while (UserContext.instance.State == SystemState.Initialising)
							await Task.Yield();
					}
					
					// The implementation completes this response; awaiting it suspends until the
					// result, and the flag for a refused automatic login, are set.
					Response_Initialize response = new Response_Initialize();
					
					_implementation.Initialize(userAction,response);

					await response;

					if (response.Result == CallResult.Success)
					{
						
						// Achievements load while the state is still Initialising, so reports made
						// during the load are queued and their local values take part in the merge
						// with remote progress.
						if (AchievementsEnabled)
						{
							await LoadAchievements();
						}
						
						State = SystemState.Initialised;
						Debug.Log("[GamersNetwork] Initialized GamersNetworkImplementation "
						          + _implementation.Quoted() + " successfully.");
						
						// A fresh token source is created on every successful initialisation;
						// DeInitialize and Logout cancel it, which ends that run of the retry loop.
						cts = new CancellationTokenSource();
						// Queued items are not sent right away; the first attempt comes after one
						// full delay interval.
						RunDelayedReportQueue(cts);
						break;
					}

					//Implementation refused automatic login. e.g. needs an UI Toggle be clicked.
					if (response.AutomaticLoginRefused)
					{
						if(DebugLog)
							Debug.Log("[GamersNetwork] Automatic initialization got refused by implementation "
						          + _implementation.Quoted() + ". Waiting for user-Action.");
						// Returning to Disabled lets a later call, such as one with userAction
						// true, run initialisation again from the start.
						State = SystemState.Disabled;
						break;
					}

					Debug.LogError("[GamersNetwork] Error initializing GamersNetworkImplementation "
					               + _implementation.Quoted() + ".");

					// Queued items stay in the queue, so a later successful initialisation sends
					// them.
					State = SystemState.Disabled;
					
					break;

				// The waiting caller returns whatever state the other run ends in, so callers
				// check State afterwards.
				case SystemState.Initialising:
					//Wait for the running initialization to finish
					while (State == SystemState.Initialising)
						await Task.Yield();
					break;
				
				case SystemState.DeInitialising: 
				case SystemState.Undefined: 
				default:
					// Also reached while DeInitialize is awaiting the implementation.
					Debug.LogError($"[GamersNetwork] Tried to acces GamersNetwork while in State {State}.");
					break;
			}
		}

		/// <summary>
		/// The loop is cancelled and the queue cleared before the implementation call, so no
		/// pending retry is sent; while awaiting, State is DeInitialising, so Report drops items
		/// and InitializeAsync only logs an error.
		/// </summary>
		public override async void DeInitialize()
		{
			State = SystemState.DeInitialising;
			
			cts?.Cancel();
			reportQueue.Clear();
			
			Response response = new Response();
			_implementation.DeInitialize(response);

			await response;

			State = SystemState.Disabled;

			return;
		}

		/// <summary>
		/// Runs on the caller's context until its token is cancelled; each pass waits one interval
		/// and then tries every item that was queued when the pass began.
		/// </summary>
		async void RunDelayedReportQueue(CancellationTokenSource cts)
		{
			while (!cts.IsCancellationRequested)
			{
				
				try
				{
					// A cancelled Task.Delay throws TaskCanceledException, which ends the loop
					// without another pass.
					await Task.Delay((int)(delayedQueueDeltaTime * 1000), cts.Token);
				}
				catch (TaskCanceledException)
				{
					break;
				}
				
				// The count is taken first because Report can enqueue again during the pass; with
				// 3 queued items of which one is still reporting, that one is re-queued and tried
				// on the next pass rather than spinning here.
				var queueLength = reportQueue.Count;
				for (int i = 0; i < queueLength; i++)
				{
					var item = reportQueue.Dequeue();
					Report(item);
				}
				
			}
		}

		/// <summary>
		/// When the state is not Initialised the item is neither sent nor queued, so an item taken
		/// from the queue in that state is not kept.
		/// </summary>
		async void Report(IReportable item)
		{
			//Abort if not ready
			if(State != SystemState.Initialised)
				return;
			
			//Don't report if already reporting
			if (item.IsReporting)
			{
				if (!reportQueue.Contains(item))
				{
					reportQueue.Enqueue(item);
				}

				return;
			}

			Response_Report response= new Response_Report();
			item.Report(_implementation, response);
			
			await response;
			
			// Only a failure the implementation marks as retryable is queued again; success or a
			// final failure leaves the item out.
			if(response.Result == CallResult.Failure && response.CanRetry && !reportQueue.Contains(item))
				reportQueue.Enqueue(item);

		}

		#region Static API
		
		/// <summary>
		/// Each static entry point goes through the singleton instance; ReportAchievement defaults
		/// to full completion, 100 percent.
		/// </summary>
		public static void ReportAchievement(string achievementId, float percent = 100f) => instance._ReportAchievement(achievementId, percent);
		public static void ReportLeaderboardScore(string leaderboardId, long score) => instance._ReportLeaderboardScore(leaderboardId, score);
		public static void ReportCustomReportable(IReportable reportable) => instance._ReportCustomReportable(reportable);

		[CheatGuiInvokable(true, true)]
		public static void ResetAchievements() => instance._ResetAchievements();
		public static void ShowAchievements() => instance._ShowAchievements();
		public static void ShowLeaderboard(string leaderboardId) => instance._ShowLeaderboard(leaderboardId);
		public static void Logout() => instance._Logout();
		#endregion Static API
		
		#region Internals
		/// <summary>
		/// Merges remote progress into the configured achievements; a failed load turns
		/// achievements off, and nothing here turns them back on.
		/// </summary>
		async Task LoadAchievements()
		{
			if (!AchievementsEnabled)
			{
				return;
			}
			
			if(DebugLog)
				Debug.Log("[GamersNetwork] Started loading Achievements.");
			
			Response_Achievements response = new Response_Achievements();
			Implementation.LoadAchievements(response);
			
			await response;

			if (response.Result == CallResult.Failure)
			{
				Debug.LogError("[GamersNetwork] Error in LoadAchievements! Disabling Achievements");
				_achievementsEnabled = false;
				return;
			}
			
			Debug.Log($"[GamersNetwork] LoadAchievements succeeded. Received remote data of {response.Data?.Count ?? 0} achievements.");

			for (int i = 0; i < (response.Data?.Count ?? 0); i++)
			{
				try
				{
					AchievementRemoteData remoteData = response.Data[i];
					// Remote ids are matched through each achievement's own mapping for this
					// implementation, not by the local id.
					var toEdit = Achievements.FirstOrDefault(x => x.IsAchievementOfImplementation(_implementation, remoteData.AchievementId));
					if (toEdit == null)
					{
						Debug.LogError($"[GamersNetwork] Error in LoadAchievements: Implementation {_implementation} returned data for achievement with remote id {remoteData.AchievementId.Quoted()} which is not mapped in GamersNetwork.");
						continue;
					}

					toEdit.RemotePercent = remoteData.Progress;
					// Local progress is never lowered by the merge: local 40 and remote 75 give
					// 75, local 90 and remote 75 keep 90.
					toEdit.Percent = Mathf.Max(toEdit.Percent, toEdit.RemotePercent);

					if (DebugLog)
						Debug.Log($"[GamersNetwork] Loaded remote data for achievement {toEdit.AchievementId} - {toEdit.RemotePercent}%.");
				}
				catch (Exception e)
				{
					// The try sits inside the loop so one bad entry is logged and the remaining
					// entries are still merged.
					Debug.LogError($"[GamersNetwork] Exception in LoadAchievements _ idx: {i} _ remoteData: {response.Data[i]}: {e}");
				}
			}
		}

		/// <summary>
		/// The percent is stored before any state check, so in states other than Initialising and
		/// Initialised the value is kept locally but Report neither sends nor queues it.
		/// </summary>
		void _ReportAchievement(string achievementId, float percent)
		{
			//Abort if not active
			if (!AchievementsEnabled)
			{
				return;
			}
			
			//Get entry from database
			Achievement toReport = GetAchievement(achievementId);
			if (toReport == null)
			{
				return;
			}

			// Assigned as given, so a lower value replaces a higher one here.
			toReport.Percent = percent;

			//If still initialising add to queue => it'll be reported later
			if (instance.State == SystemState.Initialising)
			{
				if(DebugLog)
					Debug.Log($"[GamersNetwork] Still initializing. achievement with id {achievementId.Quoted()} is set to {percent}% and enqued to be reported later.");
				
				if (!reportQueue.Contains(toReport))
				{
					reportQueue.Enqueue(toReport);
				}

				return;
			}

			//Report otherwise.
			Report(toReport);
		}

		/// <summary>
		/// Returns null with a logged error for an unknown id; callers must check for null.
		/// </summary>
		public static Achievement GetAchievement(string achievementId)
		{
			var toReport = instance._achievements.FirstOrDefault(x => x.AchievementId == achievementId);
			if (toReport == null)
			{
				Debug.LogError($"[GamersNetwork] Achievement with id {achievementId.Quoted()} not defined in GamersNetwork!");
			}
			return toReport;
		}

		/// <summary>
		/// Same flow as achievements: the score is stored, queued while initialising and sent
		/// otherwise.
		/// </summary>
		void _ReportLeaderboardScore(string leaderboardId, long score)
		{
			if (!LeaderboardsEnabled)
			{
				return;
			}
			
			var toReport = GetLeaderboard(leaderboardId);
			if (toReport == null)
			{
				return;
			}
			toReport.Score = score;

			//If still initialising add to queue => it'll be reported later
			if (instance.State == SystemState.Initialising)
			{
				if(DebugLog)
					Debug.Log($"[GamersNetwork] Still initializing. Leaderboard with id {leaderboardId.Quoted()} is set to score {score.ToString().Quoted()} and enqued to be reported later.");

				if (!reportQueue.Contains(toReport))
				{
					reportQueue.Enqueue(toReport);
				}

				return;
			}

			//Report otherwise.
			Report(toReport);
		}

		public static Leaderboard GetLeaderboard(string leaderboardId)
		{
			var toReport = instance._leaderboards.FirstOrDefault(x => x.LeaderboardId == leaderboardId);
			if (toReport == null)
			{
				Debug.LogError($"[GamersNetwork] Leaderboard with id {leaderboardId.Quoted()} not defined in GamersNetwork!");
			}

			return toReport;
		}

		/// <summary>
		/// No enabled flag is checked here, so custom items are reported whether leaderboards or
		/// achievements are turned off or not.
		/// </summary>
		void _ReportCustomReportable(IReportable reportable)
		{
			//If still initialising add to queue => it'll be reported later
			if (instance.State == SystemState.Initialising)
			{
				if(DebugLog)
					Debug.Log($"[GamersNetwork] Still initializing. Custom Reportable is enqued to be reported later.");

				if (!reportQueue.Contains(reportable))
				{
					reportQueue.Enqueue(reportable);
				}

				return;
			}

			//Report otherwise.
			Report(reportable);
		}

		/// <summary>
		/// Awaits initialisation first, so a call while Disabled triggers an attempt with
		/// userAction false; local achievements are reset only after the implementation reports
		/// success.
		/// </summary>
		async void _ResetAchievements()
		{
			if (AchievementsEnabled)
			{
				await instance.InitializeAsync();
				if (instance.State == SystemState.Initialised)
				{

					if (!instance._implementation.SupportedFeatures.HasFlag(GamersNetworkImplementationFeatures.ResetAchievements))
					{
						Debug.LogError(
							$"[GamersNetwork] ResetAchievements is not supported by selected implementation {_implementation}!");
						return;
					}

					if (DebugLog) Debug.Log($"[GamersNetwork] ResetAchievements");
					Response response = new Response();
					instance._implementation.ResetAchievements(response);

					await response;
					if (response.Result == CallResult.Failure)
					{
						Debug.LogError($"[GamersNetwork] Error in ResetAchievements of implementation {_implementation}!");
					}
					else
					{
						foreach (var item in _achievements)
						{
							item.Reset();
						}

						if (DebugLog) Debug.Log($"[GamersNetwork] ResetAchievements succeeded");
					}
				}
			}
		}

		/// <summary>
		/// Works only once initialised and only when the implementation declares the native
		/// achievements view.
		/// </summary>
		async void _ShowAchievements()
		{
			if (AchievementsEnabled)
			{
				await instance.InitializeAsync();
				if (instance.State == SystemState.Initialised)
				{
					
					if (!instance._implementation.SupportedFeatures.HasFlag(GamersNetworkImplementationFeatures.NativeShowAchievements))
					{
						Debug.LogError($"[GamersNetwork] ShowAchievements is not supported by selected implementation {_implementation}!");
						return;
					}
					
					if (DebugLog) Debug.Log($"[GamersNetwork] ShowAchievements");
					Response response = new Response();
					instance._implementation.ShowAchievements(response);

					await response;
					if (response.Result == CallResult.Failure)
					{
						Debug.LogError($"[GamersNetwork] Error in ShowAchievements of implementation {_implementation}!");
					}
					else
					{
						if (DebugLog) Debug.Log($"[GamersNetwork] ShowAchievements succeeded");
					}
				}
			}
		}

		async void _ShowLeaderboard(string leaderboardId)
		{
			if (LeaderboardsEnabled)
			{
				await instance.InitializeAsync();
				if (instance.State == SystemState.Initialised)
				{
					
					if (!instance._implementation.SupportedFeatures.HasFlag(GamersNetworkImplementationFeatures.NativeShowLeaderboards))
					{
						Debug.LogError($"[GamersNetwork] ShowLeaderboards is not supported by selected implementation {_implementation}!");
						return;
					}
					
					if (DebugLog) Debug.Log($"[GamersNetwork] ShowLeaderboards");
					Response response = new Response();
					
					// An empty or whitespace id passes null, and an unknown id also yields null
					// through the null-conditional after GetAchievement-style error logging,
					// leaving the choice of view to the implementation.
					if (string.IsNullOrWhiteSpace(leaderboardId))
						instance._implementation.ShowLeaderboard(null, response);
					else
					{
						var leaderboard = GetLeaderboard(leaderboardId);
						instance._implementation.ShowLeaderboard(leaderboard?.GetRemoteId(instance._implementation), response);
					}

					await response;
					if (response.Result == CallResult.Failure)
					{
						Debug.LogError($"[GamersNetwork] Error in ShowLeaderboards of implementation {_implementation}!");
					}
					else
					{
						if (DebugLog) Debug.Log($"[GamersNetwork] ShowLeaderboards succeeded");
					}
				}
			}
		}

		async void _Logout()
		{
			// Logout cancels the retry loop and calls the implementation's DeInitialize but does not
			// clear the queue, so the next log-in sends what is queued; the state is set to Disabled
			// even when the call fails.
			if (instance.State == SystemState.Initialised)
			{
				// When logout is unsupported, the session, its retry loop and its state stay
				// unchanged.
				if (!instance._implementation.SupportedFeatures.HasFlag(GamersNetworkImplementationFeatures.Logout))
				{
					Debug.LogError($"[GamersNetwork] _Logout is not supported by selected implementation {_implementation}!");
					return;
				}
					
				cts?.Cancel();
				Response response = new Response();
				instance._implementation.DeInitialize(response);

				await response;
				if (response.Result == CallResult.Failure)
				{
					Debug.LogError($"[GamersNetwork] Error in _Logout of implementation {_implementation}!");
				}
				else
				{
					if (DebugLog) Debug.Log($"[GamersNetwork] _Logout succeeded");
				}

				instance.State = SystemState.Disabled;
			}
		}
		
		#endregion Internals
	}

	/// <summary>
	/// Filled by the implementation during achievement loading; Progress is compared with the local
	/// Percent, so both use the same percent scale.
	/// </summary>
	public struct AchievementRemoteData
	{
		public string AchievementId { get; set; }
		public float Progress { get; set; }
	}
}
