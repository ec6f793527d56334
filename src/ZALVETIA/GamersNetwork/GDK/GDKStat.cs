using System.Threading.Tasks;
using UnityEngine;
#if CS_Essentials
using ZALVETIA.Essentials;
#endif

namespace ZALVETIA.GamersNetwork.GDK
{
    [System.Serializable]
    public class GDKStat : DependencyObject, IReportable
    {
        [SerializeField]
        string _statEventName = null;

        string _payload = null;

        public bool IsReporting { get; private set; } = false;

        public string Payload
        {
            get { return _payload; }
            set
            {
                if (value == _payload)
                {
                    return;
                }

                _payload = value;
                SetChanged();
            }
        }

        string RemotePayload { get; set; } = null;

        public async void Report(IGamersNetworkImplementation implementation, Response_Report response)
        {
            if (!(implementation is GamersNetworkImplementation_GDK GDKImplementation))
            {
                Debug.LogError($"[GDKStat] GDKStats can only be used in combination with GamersNetworkImplementation_GDK");
                response.CanRetry = false;
                response.Result = CallResult.ERROR;
                return;
            }

            if (Payload == RemotePayload)
            {
                if (GamersNetwork.DebugLog)
                {
                    Debug.Log($"[GDKStat] Skipped reporting Stat because Payload == RemotePayload!");
                }
                response.Result = CallResult.SUCCESS;
                return;
            }

            if (IsReporting)
            {
                Debug.LogError($"[GDKStat] Trying to report Stat which already gets reported!");
                response.Result = CallResult.ERROR;
                response.CanRetry = false;
                return;
            }

            IsReporting = true;

            var reportResponse = new Response();
            var reportingValue = Payload;

            if (GamersNetwork.DebugLog)
            {
                Debug.Log($"[GDKStat] Reporting Stat.");
            }

            GDKImplementation.ReportCustomPayload(_statEventName, reportingValue, reportResponse);

            await reportResponse;
            if (reportResponse.Result == CallResult.ERROR)
            {
                response.CanRetry = true;
                response.Result = CallResult.ERROR;
            }
            else
            {
                RemotePayload = reportingValue;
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

            _payload = null;
            RemotePayload = null;

            SetChanged();
        }
    }
}
