// Stand-in for the engine's load of the first scene: the scene is active while its objects wake (the
// host reports it through SceneLoading first), and once they stand (after their Awake and OnEnable)
// it is reported to sceneLoaded, as in the engine.
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static void SceneLoading(string sceneName)
        {
            SceneManager.LoadedSceneNames.Add(sceneName);
            SceneManager.SetActive(sceneName);
        }

        public static void SceneLoaded(string sceneName)
        {
            if (SceneManager.GetActiveScene().name != sceneName)
                SceneLoading(sceneName);
            SceneManager.RaiseLoaded(sceneName, LoadSceneMode.Single);
        }
    }
}
