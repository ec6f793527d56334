/*
 * Component holding a Rewired player field and the names of the up and down traverse actions, with
 * no methods.
 */
using ZALVETIA.Essentials;
using Rewired;
using UnityEngine;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
public class RewiredListTraverser : InitializationBehaviour
{
	Player player;
	
	[SerializeField] private string traverseAction_Up;
	[SerializeField] private string traverseAction_Down;
}
}
