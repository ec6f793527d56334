using ZALVETIA.Essentials;
using ZALVETIA.Serializer;

namespace GALDAVIA.TacticalMode
{
    /// <summary>
    /// One decision of a character at a waypoint: the action chosen for its SlotIdx-th pass there.
    /// Saved with the character, waypoint and action by their reference ids; ids that no longer
    /// resolve load as null.
    /// </summary>
    public class WaypointDecisionSlot : DependencyObject, ICustomUnitySerialization
    {
        private static int nextUniqueSlotId;

        public int SlotIdx { get; set; }

        public Character CorrespondingCharacter { get; set; }

        public Waypoint CorrespondingWaypoint { get; set; }

        public AWaypointAction SelectedAction { get; set; }

        /// <summary>
        /// Set when the action was filled in automatically rather than chosen by the player.
        /// </summary>
        public bool AutoDecisionFlag { get; set; }

        /// <summary>
        /// Set once the decision was performed in the running simulation.
        /// </summary>
        public bool Handeled { get; set; }

        /// <summary>
        /// Unique for the lifetime of the slot object, so snapshots can name handled slots.
        /// </summary>
        public int UniqueSlotId { get; } = nextUniqueSlotId++;

        public bool DecisionSaved => SelectedAction != null;

        /// <summary>
        /// Drops the decision without telling listeners.
        /// </summary>
        public void ClearSlot()
        {
            SelectedAction = null;
            AutoDecisionFlag = false;
        }

        /// <summary>
        /// The extra data the slot holds for an action; no action in the game keeps any.
        /// </summary>
        public object GetActionMeta(AWaypointAction action)
        {
            return null;
        }

        public void Serialize(UnitySerializer serializer)
        {
            UnitySerializer.Serialize(serializer, SlotIdx);
            UnitySerializer.Serialize(serializer, CorrespondingCharacter.RefID);
            UnitySerializer.Serialize(serializer, CorrespondingWaypoint.RefID);
            UnitySerializer.Serialize(serializer, DecisionSaved);
            if (DecisionSaved)
                UnitySerializer.Serialize(serializer, SelectedAction.RefID);
            UnitySerializer.Serialize(serializer, AutoDecisionFlag);
        }

        public void Deserialize(UnitySerializer serializer)
        {
            SlotIdx = UnitySerializer.DeserializeInt(serializer);
            CorrespondingCharacter = CSSceneReferences.ResolveReference(UnitySerializer.DeserializeInt(serializer)) as Character;
            CorrespondingWaypoint = CSSceneReferences.ResolveReference(UnitySerializer.DeserializeInt(serializer)) as Waypoint;
            SelectedAction = UnitySerializer.DeserializeBool(serializer)
                ? CSSceneReferences.ResolveReference(UnitySerializer.DeserializeInt(serializer)) as AWaypointAction
                : null;
            AutoDecisionFlag = UnitySerializer.DeserializeBool(serializer);
        }
    }
}
