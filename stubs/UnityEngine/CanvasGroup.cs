// Stand-in for UnityEngine.CanvasGroup: keeps whether its UI is interactable, its alpha and whether it blocks raycasts.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public bool interactable { get; set; } = true;

        public float alpha { get; set; } = 1f;

        public bool blocksRaycasts { get; set; } = true;
    }
}
