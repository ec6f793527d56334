// Stand-in for UnityEngine.EventSystems.EventSystem: the enabled one is current and keeps the selected game object.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        protected virtual void OnEnable() => current = this;

        protected virtual void OnDisable()
        {
            if (current == this)
                current = null;
        }
    }
}
