// Stand-in for the engine's load of the first scene: the host reports it once its objects stand
// (after their Awake and OnEnable), as sceneLoaded reports it in the engine.
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static void SceneLoaded(string sceneName)
        {
            SceneManager.LoadedSceneNames.Add(sceneName);
            SceneManager.SetActive(sceneName);
            SceneManager.RaiseLoaded(sceneName, LoadSceneMode.Single);
        }
    }
}
