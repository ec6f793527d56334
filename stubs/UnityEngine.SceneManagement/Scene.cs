// Stand-in for UnityEngine.SceneManagement.Scene: the loaded scene's root objects (those kept by
// DontDestroyOnLoad are in no loaded scene).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GameObject.All.Where(go => go.transform.parent == null && !go.dontDestroyOnLoad));
        }
    }
}
