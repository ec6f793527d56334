// Stand-in for UnityEngine.SceneManagement.SceneManager: the one loaded scene that holds every object.
namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        public static int sceneCount => 1;

        public static Scene GetSceneAt(int index) => new Scene();
    }
}
