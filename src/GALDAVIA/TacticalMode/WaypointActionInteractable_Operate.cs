/*
 * Operates something by raising the operated event, at most usesLeft times. CanPerform refuses
 * once the count reaches zero, and Perform spends one use before raising the event.
 */
using ZALVETIA.Snapshots;
using UnityEngine;
using UnityEngine.Events;

namespace GALDAVIA.TacticalMode
{
    /// <summary>
    /// Operates an interactable (e.g. a lever) a limited number of times.
    /// </summary>
    public class WaypointActionInteractable_Operate : AWaypointAction
    {
        /// <summary>
        /// Kept in snapshots, so restoring one gives back the uses spent since then. With the
        /// default of 1, Operate works once.
        /// </summary>
        [ComponentSnapshot]
        [SerializeField]
        private int usesLeft = 1;

        [SerializeField]
        private UnityEvent operated = new UnityEvent();

        public override WaypointActionType ActionType => WaypointActionType.Operate;

        public override bool CanPerform(Character character)
        {
            return base.CanPerform(character) && usesLeft > 0;
        }

        public override void Perform(Character character, IWaypointUseableEntity entity, object meta)
        {
            usesLeft--;
            operated.Invoke();
        }
    }
}
