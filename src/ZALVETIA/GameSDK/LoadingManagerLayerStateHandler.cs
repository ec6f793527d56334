/*
 * Applies one of two lists of layer states to the StateManager each time OnServiceChanged runs,
 * choosing the list by the LoadingManager's current state.
 */
using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.States;
using UnityEngine;

namespace ZALVETIA.GameSDK
{
    /// <summary>
    /// A negative execution order makes Unity run this component's callbacks before those of
    /// default-order scripts.
    /// </summary>
    [DefaultExecutionOrder(-1)]
    public class LoadingManagerLayerStateHandler : InitializationBehaviour
    {
        [SerializeField] private List<LayerState> setWhileLoading;
        [SerializeField] private List<LayerState> setWhenLoadingComplete;

        [Injected] private LoadingManager loadingManager;
        [Injected] private StateManager stateManager;

        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(),
                                 GetService(out loadingManager, null, false),
                                 GetService(out stateManager, null, false, true, false));
        }

        protected override void OnServiceChanged()
        {
            base.OnServiceChanged();

            LoadingManager.LoadingState state = loadingManager.State;
            // Only Loaded counts as finished: Unloaded, Loading and Ready all apply
            // setWhileLoading, so the post-load states are set only after the queue has drained;
            // for example, Ready with two queued behaviours still applies the loading list.
            switch (state)
            {
                case LoadingManager.LoadingState.Unloaded:
                case LoadingManager.LoadingState.Loading:
                case LoadingManager.LoadingState.Ready:
                    for (int i = 0; i < setWhileLoading.Count; i++)
                    {
                        stateManager.Set(setWhileLoading[i], false);
                    }
                    break;
                case LoadingManager.LoadingState.Loaded:
                    for (int i = 0; i < setWhenLoadingComplete.Count; i++)
                    {
                        stateManager.Set(setWhenLoadingComplete[i], false);
                    }
                    break;
            }
        }
    }
}
