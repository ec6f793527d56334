// Stand-in for the audio toolkit (CS.AudioToolkit): AudioController.Play records what was played (id,
// parent, position, volume, delay, start time) in Played and hands out an AudioObject that keeps
// whether it was stopped; nothing is heard.
using System.Collections.Generic;
using UnityEngine;

namespace CS.AudioToolkit
{
    public class AudioObject
    {
        public string audioID { get; internal set; }

        public Transform parent { get; internal set; }

        public Vector3 position { get; internal set; }

        public float volume { get; internal set; } = 1f;

        public float delay { get; internal set; }

        public float startTime { get; internal set; }

        public bool IsStopped { get; private set; }

        public void Stop()
        {
            IsStopped = true;
        }
    }

    public static class AudioController
    {
        /// <summary>
        /// Every played sound, in the order played.
        /// </summary>
        public static List<AudioObject> Played { get; } = new List<AudioObject>();

        public static AudioObject Play(string audioID) => Record(new AudioObject { audioID = audioID });

        public static AudioObject Play(string audioID, Transform parentObj) => Record(new AudioObject { audioID = audioID, parent = parentObj, position = parentObj.position });

        public static AudioObject Play(string audioID, Vector3 worldPosition) => Record(new AudioObject { audioID = audioID, position = worldPosition });

        public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj) => Record(new AudioObject { audioID = audioID, parent = parentObj, position = worldPosition });

        public static AudioObject Play(string audioID, float volume, float delay, float startTime) => Record(new AudioObject { audioID = audioID, volume = volume, delay = delay, startTime = startTime });

        public static AudioObject Play(string audioID, Transform parentObj, float volume, float delay, float startTime) =>
            Record(new AudioObject { audioID = audioID, parent = parentObj, position = parentObj.position, volume = volume, delay = delay, startTime = startTime });

        private static AudioObject Record(AudioObject audioObject)
        {
            Played.Add(audioObject);
            return audioObject;
        }
    }

    /// <summary>
    /// A reference to a pooled object; Get gives null after Reset.
    /// </summary>
    public class PoolableReference<T> where T : class
    {
        private T reference;

        public void Set(T value) => reference = value;

        public T Get() => reference;

        public void Reset() => reference = null;
    }
}
