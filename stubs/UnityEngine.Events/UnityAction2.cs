// Stand-in for UnityEngine.Events.UnityAction with two arguments (e.g. SceneManager.sceneLoaded).
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
