using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// Passes the engine's pause, resume and quit messages on to the registered listeners, lowest
    /// Order first. Its component is created with the first listener and kept across scene loads.
    /// </summary>
    public class AppStateHandler : MonoBehaviour
    {
        public enum ApplicationState { Resumed, Paused, Quit }

        private static AppStateHandler handler;
        private static readonly List<IAppStateListener> listeners = new List<IAppStateListener>();

        /// <summary>
        /// True while the app is already paused: a further pause without a resume in between.
        /// </summary>
        public static bool JustPaused { get; private set; }

        public static void RegisterOnStateChange(IAppStateListener listener)
        {
            if (handler == null)
            {
                handler = new GameObject(nameof(AppStateHandler)).AddComponent<AppStateHandler>();
                DontDestroyOnLoad(handler.gameObject);
            }
            if (!listeners.Contains(listener))
                listeners.Add(listener);
        }

        public static void UnRegisterOnStateChange(IAppStateListener listener)
        {
            listeners.Remove(listener);
        }

        /// <summary>
        /// Quits the app; the listeners are told through the engine's OnApplicationQuit.
        /// </summary>
        public static void Quit()
        {
            Debug.Log($"[{nameof(AppStateHandler)}] Quit");
            Application.Quit();
        }

        private void Awake()
        {
            JustPaused = false;
        }

        private void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                JustPaused = false;
                Dispatch(ApplicationState.Resumed);
                return;
            }
            Dispatch(ApplicationState.Paused);
            JustPaused = true;
        }

        private void OnApplicationQuit()
        {
            Dispatch(ApplicationState.Quit);
        }

        private static void Dispatch(ApplicationState state)
        {
            foreach (IAppStateListener listener in listeners.OrderBy(x => x.Order).ToArray())
            {
                if (!listener.ApplicationStateChange(state))
                    Debug.LogWarning($"[{nameof(AppStateHandler)}] {listener} could not handle {state}");
            }
        }
    }
}
