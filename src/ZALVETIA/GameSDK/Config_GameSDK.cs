/*
 * Holds global sensitivity and volume settings as static properties that other code can redirect
 * by assigning evaluator delegates; with no delegate set, each property falls back to 1.
 */
using System;
using ZALVETIA.Essentials;
using UnityEngine;

namespace ZALVETIA.GameSDK
{
    public class Config_GameSDK : SingletonInitializationBehaviour<Config_GameSDK>
    {
        private const float _defaultDigitalCursorSensitivity = 1f;
        private const float _defaultDigitalPanSensitivity = 1f;
        private const float _defaultDigitalZoomSensitivity = 1f;

        private const float _defaultMusicVolume = 1f;
        private const float _defaultSFXVolume = 1f;
        private const float _defaultVoiceVolume = 1f;

        /// <summary>
        /// Each delegate is called again on every property read, so the value stays live; for
        /// example, musicVolumeEval = () =&gt; 0.5f makes MusicVolume return 0.5 until the delegate
        /// is set back to null.
        /// </summary>
        public static Func<float> digitalCursorSensitivityEval, digitalPanSensitivityEval, digitalZoomSensitivityEval;
        public static Func<float> musicVolumeEval, sFXVolumeEval, voiceVolumeEval;

        public static float DigitalCursorSensitivity => digitalCursorSensitivityEval == null ? _defaultDigitalCursorSensitivity : digitalCursorSensitivityEval();
        public static float DigitalPanSensitivity => digitalPanSensitivityEval == null ? _defaultDigitalPanSensitivity : digitalPanSensitivityEval();
        public static float DigitalZoomSensitivity => digitalZoomSensitivityEval == null ? _defaultDigitalZoomSensitivity : digitalZoomSensitivityEval();

        public static float MusicVolume => musicVolumeEval == null ? _defaultMusicVolume : musicVolumeEval();
        public static float SFXVolume => sFXVolumeEval == null ? _defaultSFXVolume : sFXVolumeEval();
        public static float VoiceVolume => voiceVolumeEval == null ? _defaultVoiceVolume : voiceVolumeEval();        
    }
}
