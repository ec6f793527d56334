// Stand-in for UnityEngine.EventSystems: pointer event data and handler interfaces, and the event
// system's selected object.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public partial class PointerEventData : BaseEventData
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
