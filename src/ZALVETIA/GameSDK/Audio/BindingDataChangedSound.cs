/*
 * Plays a configured audio id whenever the bound source reports a data change, looking up the
 * audio handler by name during Awake.
 */
using System.Collections;
using ZALVETIA.Essentials;
using UnityEngine;

namespace ZALVETIA.GameSDK.Audio
{
    public class BindingDataChangedSound : InitializationBehaviour<IBinding>
	{
		[SerializeField] private string audioEventHandlerName = "";
		[SerializeField] private string audioId = "";
		[SerializeField] private bool ignoreFirstTimeSet;

		[Injected] private IAudioEventHandler audioEventHandler;

		protected override IEnumerable AwakeEx()
		{
			yield return WaitAll(base.AwakeEx(), TryGetService(out audioEventHandler, audioEventHandlerName, false));
			// Without a handler matching that name, the component turns itself off.
			if (audioEventHandler == null) enabled = false;
		}

        protected override void OnEnableEx()
        {
	        base.OnEnableEx();
	        source.OnDataChanged += Source_OnDataChanged;
        }

        protected override void OnDisableEx()
        {
	        base.OnDisableEx();
	        source.OnDataChanged -= Source_OnDataChanged;
        }

        private void Source_OnDataChanged(bool wasBoundBefore)
        {
	        // When the source was not bound before this change and ignoreFirstTimeSet is on, no
	        // sound plays.
	        if(!wasBoundBefore && ignoreFirstTimeSet) return;
	        audioEventHandler?.Play(audioId);
        }
    }
}
