/*
 * Base for sync behaviours that wait until a LoadingManager exists and then hand themselves to it,
 * which queues or starts them depending on its state; subclasses supply Sync.
 */
using System.Collections;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Coroutines;

namespace ZALVETIA.GameSDK
{
    public abstract class LoadingManagerSyncIniBehaviour : SyncInitializationBehaviour
    {
        [Injected] protected LoadingManager loadingManager;

        protected abstract override IEnumerable Sync(CustomCoroutines.SyncMode mode);
        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(), WaitForServiceAlive<LoadingManager>(null));
            yield return GetService(out loadingManager);
            loadingManager.StartSyncBehaviourWithLoadingScreen(this);
        }
    }
}
