/*
 * Plays an audio entry by id, optionally under a parent transform.
 */
using UnityEngine;

namespace ZALVETIA.GameSDK.Audio
{
    public interface IAudioEventHandler
    {
        void Play(string id, Transform parent = null);
    }
}
