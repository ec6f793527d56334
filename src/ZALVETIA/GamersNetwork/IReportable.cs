/*
 * Declares what an item must offer so the network can send its local state through a platform
 * implementation and clear it.
 */
using ZALVETIA.Essentials;
using ZALVETIA.UserHandling;
using UnityEngine;
using UnityEngine.Events;

namespace ZALVETIA.GamersNetwork
{
    /// <summary>
    /// Interface for GamersNetwork reportable data.
    /// </summary>
    public interface IReportable
    {
        bool IsReporting { get; }

        /// <summary>
        /// The outcome is written to the given response, not returned.
        /// </summary>
        void Report(IGamersNetworkImplementation implementation, Response_Report response);

        void Reset();
    }
}
