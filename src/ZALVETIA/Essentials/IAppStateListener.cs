namespace ZALVETIA.Essentials
{
    /// <summary>
    /// Told by AppStateHandler when the app is paused, resumed or quits; listeners with a lower
    /// Order are told first.
    /// </summary>
    public interface IAppStateListener
    {
        int Order { get; }

        /// <summary>
        /// Returns false when the change could not be handled now (e.g. a save is still running).
        /// </summary>
        bool ApplicationStateChange(AppStateHandler.ApplicationState stateChange);
    }
}
