/*
 * Throws by raising the thrown event. Like Shoot, each use takes from the level-wide Throw count
 * in LevelAmmunitionHandler, so every Throw waypoint shares the stock, and the handler's snapshot
 * restores it.
 */
using ZALVETIA.Essentials;
using UnityEngine;
using UnityEngine.Events;

namespace GALDAVIA.TacticalMode
{
    /// <summary>
    /// Throws an object from the waypoint; each use takes one of the level's Throw ammunition.
    /// </summary>
    public class WaypointActionInteractable_Throw : AWaypointAction
    {
        [SerializeField]
        private UnityEvent thrown = new UnityEvent();

        public override WaypointActionType ActionType => WaypointActionType.Throw;

        public override bool CanPerform(Character character)
        {
            return base.CanPerform(character) && SingletonInitializationBehaviour<LevelAmmunitionHandler>.instance.AmmunitionInLevel(ActionType);
        }

        public override void Perform(Character character, IWaypointUseableEntity entity, object meta)
        {
            // Ammunition is taken before the event, so event listeners already see the lowered
            // count and the handler's SetChanged.
            SingletonInitializationBehaviour<LevelAmmunitionHandler>.instance.UseAmmunition(ActionType);
            thrown.Invoke();
        }
    }
}
