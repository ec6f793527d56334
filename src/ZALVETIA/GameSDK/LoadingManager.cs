/*
 * Tracks scene loading as a state and waits on queued sync behaviours one at a time. The first
 * sceneLoaded after Awake starts LoadChecker: after an optional realtime delay it reports Ready
 * and starts every behaviour queued while Unloaded. It then loops each frame, reporting Loading
 * while the queue has entries and Loaded once it is empty.
 */
using ZALVETIA.Essentials;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials.Coroutines;
using UnityEngine.SceneManagement;

namespace ZALVETIA.GameSDK
{
    public class LoadingManager : InitializationBehaviour
    {
        public enum LoadingState { Unloaded, Loading, Loaded, Ready }
        [SerializeField] private bool debugLog;

        private LoadingState _state;
        public LoadingState State
        {
            get => _state;
            private set
            {
                // Assigning the current value returns early, so the Loaded assignment made on each
                // idle frame does not call SetChanged again.
                if (value == _state) return;
                _state = value;
                if (debugLog) Debug.Log($"[{nameof(LoadingManager)}] Setting state to {value.Quoted()}", this);
                SetChanged();

            }
        }

        public float delayAfterSceneChange = 0.5f;

        List<SyncInitializationBehaviour> toStartWhenReady = new List<SyncInitializationBehaviour>();
        List<SyncInitializationBehaviour> toLoad = new List<SyncInitializationBehaviour>();

        protected override IEnumerable AwakeEx()
        {
            yield return base.AwakeEx();

            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        }

        protected override void OnDestroyEx()
        {
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        }

        private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
        {
            // Unsubscribes at once, so only the first sceneLoaded after Awake starts the checker.
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            StartCoroutine(LoadChecker());
        }

        public void StartSyncBehaviourWithLoadingScreen(SyncInitializationBehaviour toWaitFor)
        {
            // Before the first scene load the behaviour is only queued; in any other state it is
            // started in parallel right away and added to the wait queue.
            if (State == LoadingState.Unloaded)
            {
                toStartWhenReady.Add(toWaitFor);
                return;
            }
            toLoad.Add(toWaitFor);
            toWaitFor.StartSyncronization(CustomCoroutines.SyncMode.Parallel);
        }

        private IEnumerable LoadChecker()
        {
            if (delayAfterSceneChange != 0) yield return new WaitForSecondsRealtime(delayAfterSceneChange);
            State = LoadingState.Ready;
            for (int i = 0; i < toStartWhenReady.Count; i++)
            {
                toLoad.Add(toStartWhenReady[i]);
                toStartWhenReady[i].StartSyncronization(CustomCoroutines.SyncMode.Parallel);
            }
            toStartWhenReady.Clear();

            while (true)
            {
                if (toLoad.Count == 0)
                {
                    State = LoadingState.Loaded;
                    yield return null;
                    continue;
                }

                State = LoadingState.Loading;
                // i is never incremented: the loop waits on and removes index 0 until the list is
                // empty, so entries added meanwhile are waited on too.
                for (int i = 0; i < toLoad.Count;)
                {
                    yield return WaitForServiceSync(toLoad[0]);
                    toLoad.RemoveAt(0);
                }
            }
        }
    }
}
