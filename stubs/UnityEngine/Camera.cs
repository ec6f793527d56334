// Stand-in for UnityEngine.Camera: the enabled cameras (main is the first tagged "MainCamera") and a
// plain projection where one world unit is one screen pixel (a UI camera); nothing is rendered.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> enabledCameras = new List<Camera>();

        public static Camera main => enabledCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));

        public static Camera[] allCameras => enabledCameras.ToArray();

        private void OnEnable() => enabledCameras.Add(this);

        private void OnDisable() => enabledCameras.Remove(this);

        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }
}
