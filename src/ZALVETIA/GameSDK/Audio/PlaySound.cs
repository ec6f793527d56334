/*
 * Plays one configured audio id through a named audio handler, on each enable when playOnEnable is
 * set, or whenever Play is called.
 */
using System.Collections;
using ZALVETIA.Essentials;
using UnityEngine;

namespace ZALVETIA.GameSDK.Audio
{
    public class PlaySound : InitializationBehaviour
    {
        [SerializeField] private string audioEventHandlerName = "";
        [SerializeField] private string audioId = "";
        [SerializeField] private bool playOnEnable = true;
        [SerializeField] private bool isParented;

        [Injected] private IAudioEventHandler audioEventHandler;

        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(), TryGetService(out audioEventHandler, audioEventHandlerName, false));
            // A missing handler disables the component, and Play then does nothing because of its
            // null check.
            if(audioEventHandler == null) enabled = false;
        }

        protected override void OnEnableEx()
        {
            base.OnEnableEx();
            if (playOnEnable) Play();
        }

        public void Play()
        {
            audioEventHandler?.Play(audioId, isParented ? transform : null);
        }
    }
}
