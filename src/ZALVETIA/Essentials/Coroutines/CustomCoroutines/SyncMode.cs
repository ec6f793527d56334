global using CustomCoroutines = ZALVETIA.Essentials.Coroutines.CustomCoroutines;

namespace ZALVETIA.Essentials.Coroutines.CustomCoroutines
{
    /// <summary>
    /// How a SyncInitializationBehaviour was asked to sync; it is handed on to its Sync.
    /// </summary>
    public enum SyncMode
    {
        Auto,
        Parallel
    }

    public enum SyncState
    {
        /// <summary>
        /// Not synced since the last reset.
        /// </summary>
        Unsynced,
        /// <summary>
        /// The sync is running.
        /// </summary>
        Sync,
        Synced
    }
}
