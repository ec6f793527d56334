// Stand-in for UnityEngine.SceneManagement.SceneManager's single-mode loads by name and its
// sceneLoaded event: a load completes at once and reports the scene's name to sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => Load(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        /// <summary>
        /// The scene's objects stand: its name is listed and reported to sceneLoaded.
        /// </summary>
        internal static void RaiseLoaded(string sceneName, LoadSceneMode mode) => sceneLoaded?.Invoke(new Scene { name = sceneName }, mode);
    }
}
