// Stand-in for UnityEngine.SceneManagement.SceneManager: one loaded scene holds every object; scenes
// hold no content of their own here: loading and unloading keep the list of loaded scene names
// (LoadedSceneNames) and complete at once (a loaded scene is reported to sceneLoaded).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public enum UnloadSceneOptions
    {
        None,
        UnloadAllEmbeddedSceneObjects
    }

    public static partial class SceneManager
    {
        public static int sceneCount => 1;

        public static Scene GetSceneAt(int index) => new Scene();

        /// <summary>
        /// The names (or "#index" for scenes loaded by build index) of the loaded scenes, in load order.
        /// </summary>
        public static List<string> LoadedSceneNames { get; } = new List<string>();

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Load(sceneName, mode);
            return Completed();
        }

        public static void LoadScene(int sceneBuildIndex) => Load("#" + sceneBuildIndex, LoadSceneMode.Single);

        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options)
        {
            LoadedSceneNames.Remove(sceneName);
            Debug.Log("UnloadScene " + sceneName);
            return Completed();
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                LoadedSceneNames.Clear();
            LoadedSceneNames.Add(sceneName);
            Debug.Log("LoadScene " + sceneName + " " + mode);
            if (mode == LoadSceneMode.Single)
                SetActive(sceneName);
            RaiseLoaded(sceneName, mode);
        }

        private static AsyncOperation Completed()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
