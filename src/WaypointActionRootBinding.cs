/*
 * Non-generic root binding for a waypoint action, so it can be attached as a Unity component.
 */
using ZALVETIA.Essentials;
using UnityEngine;
using GALDAVIA.TacticalMode;

public class WaypointActionRootBinding : RootBinding<AWaypointAction>
{
}
