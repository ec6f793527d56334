// Stand-in for UnityEngine.EventSystems' event system and triggers: the current event system with
// its selected object (OnDeselect/OnSelect sent to the selectables), pointer click handlers, and
// EventTrigger entries run by their event (here the end of a drag).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Disabling clears current, where Unity falls back to another enabled event system; selection
    /// events reach only a Selectable on each object, not every handler as in Unity.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable() => current = this;

        private void OnDisable()
        {
            if (current == this)
                current = null;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject)
                return;
            var data = new BaseEventData();
            currentSelectedGameObject?.GetComponent<UI.Selectable>()?.OnDeselect(data);
            currentSelectedGameObject = selected;
            selected?.GetComponent<UI.Selectable>()?.OnSelect(data);
        }
    }

    public partial class PointerEventData
    {
        /// <summary>
        /// Ignores the event system, which Unity keeps.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public enum EventTriggerType
    {
        EndDrag
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; set; } = new List<Entry>();

        public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry.eventID == id)
                    entry.callback.Invoke(eventData);
        }
    }
}
