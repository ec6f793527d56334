using GALDAVIA.Directions;
using GALDAVIA.Entities;

namespace GALDAVIA.TacticalMode
{
    /// <summary>
    /// An entity that takes the decisions made for its character at the waypoints it reaches;
    /// directional actions turn it.
    /// </summary>
    public interface IWaypointUseableEntity : IFlippable
    {
        /// <summary>
        /// The direction the entity faces, read as its entry direction on reaching a waypoint.
        /// </summary>
        Direction LookDirection { get; }
    }
}
