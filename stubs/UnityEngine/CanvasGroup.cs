// Stand-in for UnityEngine.CanvasGroup: keeps whether its UI is interactable.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public bool interactable { get; set; } = true;
    }
}
