/*
 * Declares an empty MonoBehaviour component with no members of its own.
 */
using UnityEngine;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
	public class RewiredAndroidHardwareControllerHandler : MonoBehaviour
	{
	}
}
