// Stand-in for UnityEngine.Camera: the enabled cameras (main is the first tagged "MainCamera") and a
// plain projection where one world unit is one screen pixel (a UI camera); nothing is rendered.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));

        public static Camera[] allCameras => GameObject.All.SelectMany(g => g.GetComponents<Camera>()).Where(c => c.isActiveAndEnabled).ToArray();

        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }
}
