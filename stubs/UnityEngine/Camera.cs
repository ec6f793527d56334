// Stand-in for UnityEngine.Camera (with CameraClearFlags): the enabled cameras (main is the first
// tagged "MainCamera"), the settings set on it and a plain projection where one world unit is one
// screen pixel (a UI camera); Render draws nothing, so its target texture stays a blank picture.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public partial class Camera : Behaviour
    {
        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));

        public static Camera[] allCameras => GameObject.All.SelectMany(g => g.GetComponents<Camera>()).Where(c => c.isActiveAndEnabled).ToArray();

        public Vector3 WorldToScreenPoint(Vector3 position) => position;

        public RenderTexture targetTexture { get; set; }

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float aspect { get; set; } = 1f;

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Color backgroundColor { get; set; }

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public int cullingMask { get; set; } = -1;

        public void Render()
        {
        }
    }
}
