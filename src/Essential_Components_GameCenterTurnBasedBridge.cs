/*
 * Declares an empty Unity listener component and an empty manager deriving from AbstractManager.
 */
using UnityEngine;
using Prime31;


public class GameCenterTurnBasedEventListener : MonoBehaviour
{
}


public class GameCenterTurnBasedManager : AbstractManager
{
}
