using System.Threading.Tasks;
using UnityEngine;
#if CS_Essentials
using ZALVETIA.Essentials;
#endif

namespace ZALVETIA.GamersNetwork.PS5.Activities
{
    /// <summary>
    /// Each time the player starts or ends the PlayStation®5 equivalent of a level, match, or other session 
    /// in a game, your title must register its PlayStation®5 Activity with the database. 
    /// </summary>
    [System.Serializable]
    public class Activity : DependencyObject, IReportable
    {
        public enum ActivityState
        {
            NotStarted,
            Started,
            Ended,
            Abandoned
        }

        [SerializeField]
        string _activityId = null;

        ActivityState _state = ActivityState.NotStarted;
        GamersNetworkImplementation_PS5.ActivityOutcome _outcome = GamersNetworkImplementation_PS5.ActivityOutcome.COMPLETED;

        public bool IsReporting { get; private set; } = false;

        public ActivityState State
        {
            get { return _state; }
            set
            {
                if(value == _state)
                {
                    return;
                }

                _state = value;
                SetChanged();
            }
        }

        public GamersNetworkImplementation_PS5.ActivityOutcome Outcome
        {
            get { return _outcome; }
            set
            {
                if (value == _outcome)
                {
                    return;
                }

                _outcome = value;
                SetChanged();
            }
        }

        ActivityState RemoteState { get; set; } = ActivityState.NotStarted;
        GamersNetworkImplementation_PS5.ActivityOutcome RemoteOutcome { get; set; } = GamersNetworkImplementation_PS5.ActivityOutcome.COMPLETED;

        public async void Report(IGamersNetworkImplementation implementation, Response_Report response)
        {
            if(!(implementation is GamersNetworkImplementation_PS5 PS5Implementation))
            {
                Debug.LogError($"[Activity] Activity can only be used in combination with GamersNetworkImplementation_PS5");
                response.CanRetry = false;
                response.Result = CallResult.ERROR;
                return;
            }

            if(State == RemoteState && Outcome == RemoteOutcome)
            {
                if (GamersNetwork.DebugLog)
                {
                    Debug.Log($"[Activity] Skipped reporting Activity because State == RemoteState && Outcome == RemoteOutcome!");
                }
                response.Result = CallResult.SUCCESS;
                return;
            }

            if (IsReporting)
            {
                Debug.LogError($"[Activity] Trying to report Activity which already gets reported!");
                response.Result = CallResult.ERROR;
                response.CanRetry = false;
                return;
            }

            IsReporting = true;

            var reportResponse = new Response();
            var reportingState = State;
            var reportingOutcome = Outcome;

            switch (State)
            {
                case ActivityState.Started:
                    if (GamersNetwork.DebugLog)
                    {
                        Debug.Log($"[Activity] Reporting Activity start {_activityId.Quoted()}.");
                    }
                    PS5Implementation.StartActivity(_activityId, reportResponse);
                    break;

                case ActivityState.Ended:
                    if (GamersNetwork.DebugLog)
                    {
                        Debug.Log($"[Activity] Reporting Activity end {_activityId.Quoted()}.");
                    }
                    PS5Implementation.EndActivity(_activityId, reportingOutcome, reportResponse);
                    break;

                case ActivityState.Abandoned:
                    if (GamersNetwork.DebugLog)
                    {
                        Debug.Log($"[Activity] Reporting Activity abandoned {_activityId.Quoted()}. (NOT IMPLEMENTED)");
                    }
                    reportResponse.Result = CallResult.SUCCESS;
                    break;

                default:
                    Debug.LogError($"[Activity] Reporting Activity with State {State.Quoted()} not allowed!");
                    IsReporting = false;
                    response.CanRetry = false;
                    response.Result = CallResult.ERROR;
                    return;
            }

            await reportResponse;
            if (reportResponse.Result == CallResult.ERROR)
            {
                response.CanRetry = true;
                response.Result = CallResult.ERROR;
            }
            else
            {
                RemoteState = reportingState;
                RemoteOutcome = reportingOutcome;
                response.Result = CallResult.SUCCESS;
            }
            IsReporting = false;
        }

        public async void Reset()
        {
            while (IsReporting)
            {
                await Task.Yield();
            }

            _outcome = GamersNetworkImplementation_PS5.ActivityOutcome.COMPLETED;
            _state = ActivityState.NotStarted;

            RemoteState = ActivityState.NotStarted;
            RemoteOutcome = GamersNetworkImplementation_PS5.ActivityOutcome.COMPLETED;

            SetChanged();
        }
    }
}
