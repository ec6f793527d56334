/*
 * Plays a named sound through AudioController, attached to the given parent transform when there
 * is one. A null or empty id returns without playing anything.
 */
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK;
using ZALVETIA.GameSDK.Audio;
using CS.AudioToolkit;
using UnityEngine;

public class AudioEventHandler_AudioTK : SingletonInitializationBehaviour<AudioEventHandler_AudioTK>, IAudioEventHandler {
    public void Play(string id, Transform parent = null) {
        if (!string.IsNullOrEmpty(id)) {
            if (parent == null) {
                AudioController.Play(id, 1,0, 0);
            }
            else {
                AudioController.Play(id, parent, 1,0, 0);
            }
        }
    }
}
