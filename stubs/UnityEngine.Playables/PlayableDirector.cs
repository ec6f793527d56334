// Stand-in for UnityEngine.Playables (PlayableDirector, PlayableAsset, DirectorWrapMode): a director
// whose time runs with the game time (the host's fixed steps) while it plays; at the asset's end (wrap
// mode None) or on Stop it stops and raises stopped. Nothing is animated.
using System;

namespace UnityEngine.Playables
{
    public enum DirectorWrapMode
    {
        Hold,
        Loop,
        None
    }

    public enum PlayState
    {
        Paused,
        Playing
    }

    public class PlayableAsset : Object
    {
        public virtual double duration { get; set; }
    }

    public class PlayableDirector : Behaviour
    {
        public event Action<PlayableDirector> stopped;

        public bool playOnAwake { get; set; } = true;

        public DirectorWrapMode extrapolationMode { get; set; }

        public PlayableAsset playableAsset { get; set; }

        public double time { get; set; }

        public double duration => playableAsset == null ? 0 : playableAsset.duration;

        public PlayState state { get; private set; }

        [NonSerialized] private bool running;

        /// <summary>
        /// How often the director applied its timeline to the scene (Evaluate, DeferredEvaluate).
        /// </summary>
        public int Evaluations { get; private set; }

        public void Play()
        {
            if (!running)
                EngineHost.FixedStep += Advance;
            running = true;
            state = PlayState.Playing;
        }

        public void Pause() => state = PlayState.Paused;

        public void Stop()
        {
            var wasRunning = running;
            if (running)
                EngineHost.FixedStep -= Advance;
            running = false;
            state = PlayState.Paused;
            time = 0;
            if (wasRunning)
                stopped?.Invoke(this);
        }

        public void Evaluate() => Evaluations++;

        public void DeferredEvaluate() => Evaluations++;

        private void Advance()
        {
            if (this == null)
            {
                EngineHost.FixedStep -= Advance;
                return;
            }
            if (state != PlayState.Playing)
                return;
            time += Time.fixedDeltaTime;
            if (time >= duration && extrapolationMode == DirectorWrapMode.None)
                Stop();
            else if (time >= duration && extrapolationMode == DirectorWrapMode.Loop && duration > 0)
                time %= duration;
        }
    }
}
