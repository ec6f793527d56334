/*
 * Base for components that react to scene events: in Awake it collects every ISceneEventDispatcher
 * on the same GameObject, subscribes HandleEvent to each while enabled and unsubscribes on
 * disable.
 */
using System.Collections;
using UnityEngine;
using Essentials = ZALVETIA.Essentials;

namespace ZALVETIA.GameSDK
{
    public abstract class SceneEventListener_Base : Essentials.InitializationBehaviour
    {
        private ISceneEventDispatcher[] sceneEventDispatchers;

        protected override IEnumerable AwakeEx()
        {
            yield return base.AwakeEx();
            // Dispatchers are gathered once, so ones added to the GameObject later are not heard.
            sceneEventDispatchers = GetComponents<ISceneEventDispatcher>();
        }

        protected override void OnEnableEx()
        {
            base.OnEnableEx();
            foreach (var sceneEventDispatcher in sceneEventDispatchers)
            {
                sceneEventDispatcher.SceneEvent += HandleEvent;
            }
        }

        protected override void OnDisableEx()
        {
            base.OnDisableEx();
            foreach (var sceneEventDispatcher in sceneEventDispatchers)
            {
                sceneEventDispatcher.SceneEvent -= HandleEvent;
            }
        }

        protected abstract void HandleEvent(string eventId, Vector3 position_WS, Transform parent = null);
    }
}
