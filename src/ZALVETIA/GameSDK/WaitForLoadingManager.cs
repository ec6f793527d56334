/*
 * A sync step whose Sync finishes only once the LoadingManager reports Loaded, checking each
 * frame; Unloaded, Ready and Loading all keep it waiting.
 */
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Coroutines;
using System.Collections;

namespace ZALVETIA.GameSDK
{
    public class WaitForLoadingManager : SyncInitializationBehaviour
    {
        LoadingManager loader;

        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(), GetService(out loader));
        }

        protected override IEnumerable Sync(CustomCoroutines.SyncMode mode)
        {
            while (loader.State != LoadingManager.LoadingState.Loaded)
            {
                yield return null;
            }
        }
    }
}
