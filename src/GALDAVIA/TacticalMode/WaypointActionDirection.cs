using GALDAVIA.Directions;
using UnityEngine;

namespace GALDAVIA.TacticalMode
{
    /// <summary>
    /// Moves on in one direction: the entity is turned to face it.
    /// </summary>
    public class WaypointActionDirection : AWaypointAction
    {
        [SerializeField]
        private Direction direction = Direction.Right;

        public Direction Direction => direction;

        public override WaypointActionType ActionType => WaypointActionType.Move;

        public override void Perform(Character character, IWaypointUseableEntity entity, object meta)
        {
            entity.Flipped = direction == Direction.Left;
        }
    }
}
