/*
 * A CSButton that plays a configured audio id through a named audio handler each time OnClicked
 * runs.
 */
using System.Collections;
using ZALVETIA.Essentials;
using UnityEngine;

namespace ZALVETIA.GameSDK.Audio
{
    public class SoundButton : CSButton
    {
        [SerializeField] private string audioEventHandlerName = "";
        [SerializeField] private string audioId = "";

        [Injected] private IAudioEventHandler audioEventHandler;

        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(), TryGetService(out audioEventHandler, audioEventHandlerName, false));
            // If no handler with that name is found, the button disables itself.
            if (audioEventHandler == null) enabled = false;
        }

        protected override void OnClicked()
        {
            audioEventHandler?.Play(audioId);
        }
    }
}
