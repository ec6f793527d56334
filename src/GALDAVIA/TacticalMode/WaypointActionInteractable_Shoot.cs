/*
 * Shoots by raising the shot event, drawing on the level's Shoot ammunition in
 * LevelAmmunitionHandler rather than on a count held here. Every Shoot waypoint of a level
 * therefore shares one stock.
 */
using ZALVETIA.Essentials;
using UnityEngine;
using UnityEngine.Events;

namespace GALDAVIA.TacticalMode
{
    /// <summary>
    /// Shoots the waypoint's weapon; each use takes one of the level's Shoot ammunition.
    /// </summary>
    public class WaypointActionInteractable_Shoot : AWaypointAction
    {
        [SerializeField]
        private UnityEvent shot = new UnityEvent();

        public override WaypointActionType ActionType => WaypointActionType.Shoot;

        public override bool CanPerform(Character character)
        {
            // Needs the skill and either ammunition left or no Shoot entry in the handler, which
            // counts as needing none.
            return base.CanPerform(character) && SingletonInitializationBehaviour<LevelAmmunitionHandler>.instance.AmmunitionInLevel(ActionType);
        }

        public override void Perform(Character character, IWaypointUseableEntity entity, object meta)
        {
            SingletonInitializationBehaviour<LevelAmmunitionHandler>.instance.UseAmmunition(ActionType);
            shot.Invoke();
        }
    }
}
