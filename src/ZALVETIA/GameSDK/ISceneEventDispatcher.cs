/*
 * Raises named scene events carrying an event id, a world-space position and a parent transform.
 */
using System;
using UnityEngine;

namespace ZALVETIA.GameSDK
{
    public interface ISceneEventDispatcher
    {
        event Action<string, Vector3, Transform> SceneEvent;
    }
}
