/*
 * Declares an empty Unity listener component in the Prime31 namespace.
 */
using UnityEngine;
using Prime31;

namespace Prime31
{
    public class GameCenterEventListener : MonoBehaviour
    {
    }
}
