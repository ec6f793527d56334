using System.Collections.Generic;
using ZALVETIA.Serializer;
using UnityEngine;

namespace GALDAVIA.TacticalMode
{
    /// <summary>
    /// A place in the level where a character's entity takes a decision; the actions offered there
    /// are the AWaypointAction components on it and its children.
    /// </summary>
    [SerializeWithScene]
    public class Waypoint : MonoBehaviour, ISerializableReference
    {
        [SerializeDataWithScene(99)]
        public int RefID { get; set; }

        public IEnumerable<AWaypointAction> WaypointActions => GetComponentsInChildren<AWaypointAction>();
    }
}
