// Stand-in for UnityEngine.SceneManagement.SceneManager's active scene: the scene loaded last in single
// mode (the start's scene first); activeSceneChanged reports each change.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        private static string activeSceneName;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => new Scene { name = activeSceneName };

        /// <summary>
        /// A fresh start: no scene and no listeners (a persistent listener never unsubscribes).
        /// </summary>
        internal static void Reset()
        {
            activeSceneName = null;
            activeSceneChanged = null;
            LoadedSceneNames.Clear();
        }

        internal static void SetActive(string sceneName)
        {
            var previous = GetActiveScene();
            activeSceneName = sceneName;
            activeSceneChanged?.Invoke(previous, GetActiveScene());
        }
    }
}
