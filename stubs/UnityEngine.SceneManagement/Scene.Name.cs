// Stand-in for UnityEngine.SceneManagement.Scene's name: the name (or "#index") it was loaded by.
namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        public string name { get; internal set; }
    }
}
