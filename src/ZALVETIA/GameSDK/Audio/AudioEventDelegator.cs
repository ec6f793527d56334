/*
 * Forwards scene events from dispatchers on the same GameObject to the audio event handler
 * service, using each event id as the audio id to play.
 */
using ZALVETIA.Essentials;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVETIA.GameSDK.Audio
{
    public class AudioEventDelegator : SceneEventListener_Base
    {
        [SerializeField] private List<string> ignoreEvents = new List<string>();
        [SerializeField] private bool attachAsChild;

        [Injected] private IAudioEventHandler audioEventHandler;

        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(), GetService(out audioEventHandler, null, false));
        }

        protected override void HandleEvent(string eventId, Vector3 position_WS = default, Transform parent = null)
        {
            // Blank ids and ids listed in ignoreEvents play nothing; the event's position and
            // parent are not used.
            if(string.IsNullOrWhiteSpace(eventId) || ignoreEvents.Contains(eventId)) return;
            audioEventHandler.Play(eventId, attachAsChild ? transform : null);
        }
    }
}
