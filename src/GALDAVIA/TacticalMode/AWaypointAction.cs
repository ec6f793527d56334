using ZALVETIA.Serializer;
using ZALVETIA.Snapshots;

namespace GALDAVIA.TacticalMode
{
    /// <summary>
    /// An action a character can take at a waypoint; referenced by id from saved decisions.
    /// </summary>
    [SerializeWithScene]
    public abstract class AWaypointAction : ASnapshotComponent, ISerializableReference
    {
        public enum WaypointActionType
        {
            Move,
            Operate,
            Shoot,
            Throw,
        }

        [SerializeDataWithScene(99)]
        public int RefID { get; set; }

        public abstract WaypointActionType ActionType { get; }

        /// <summary>
        /// Whether the character can take this action now; by default when it is skilled for it.
        /// </summary>
        public virtual bool CanPerform(Character character)
        {
            return character.IsSkilled(ActionType);
        }

        /// <summary>
        /// Takes the action with the character's entity; meta is what the decision slot holds for
        /// this action.
        /// </summary>
        public abstract void Perform(Character character, IWaypointUseableEntity entity, object meta);
    }
}
