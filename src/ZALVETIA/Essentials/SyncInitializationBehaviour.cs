using System.Collections;
using ZALVETIA.Essentials.Coroutines.CustomCoroutines;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// A behaviour with a Sync step that others start on demand (e.g. an animation before a screen
    /// shows) and wait for through WaitForServiceSync; it can be interrupted and reset.
    /// </summary>
    public abstract class SyncInitializationBehaviour : InitializationBehaviour
    {
        private CoroutineEx syncCoroutine;

        public SyncState SyncState { get; private set; }

        protected abstract IEnumerable Sync(SyncMode mode);

        /// <summary>
        /// Starts Sync unless it is running already.
        /// </summary>
        public void StartSyncronization(SyncMode mode = SyncMode.Auto, Object requester = null)
        {
            if (SyncState == SyncState.Sync)
                return;
            SyncState = SyncState.Sync;
            StartCoroutine(SyncCo(mode), out syncCoroutine);
        }

        public void InterruptAndResetSyncronization()
        {
            var coroutine = syncCoroutine;
            syncCoroutine = null;
            SyncState = SyncState.Unsynced;
            coroutine?.Stop();
        }

        private IEnumerable SyncCo(SyncMode mode)
        {
            yield return Sync(mode);
            SyncState = SyncState.Synced;
        }
    }
}
