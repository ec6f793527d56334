using System.Collections.Generic;
using ZALVETIA.Essentials;
using ZALVETIA.UserHandling;

namespace ZALVETIA.GamersNetwork
{
    public class Response_Initialize : Response
    {
        /// <summary>
        /// Comes with <see cref="CallResult.Failed"/>, if we had a stored result before and the user was not logged in
        /// <br/>This value is used to determine if its needed to restart game from login screen, since it leads to second race condition issues (storedProgress first logged in user progress, nfirst user log in user progress)
        /// </summary>
        public bool AutomaticLoginRefused { get; set; }
    }
    /// <summary>
    /// Defaults to true, so a failure is retryable unless the code explicitly says otherwise.
    /// </summary>
    public class Response_Report : Response
    {
        /// <summary>
        /// If false this should not be retried
        /// </summary>
        public bool CanRetry { get; set; } = true;
    }
    public class Response_Achievements : Response
    {
        /// <summary>
        /// Can be null unless the implementation fills it in.
        /// </summary>
        public List<AchievementRemoteData> Data { get; set; }
    }
}
