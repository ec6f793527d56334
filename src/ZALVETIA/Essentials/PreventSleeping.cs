using UnityEngine;


namespace ZALVETIA.Essentials
{
    /// <summary>
    /// Keeps the display awake until there has been no touch input for
    /// the specified amount of time.
    /// i.e. The game will be display-awake/progressing even when user looks at a paused game and doesn't provide any input for a while
    /// Only touch input counts as input.
    ///
    /// You can call this at any time with
    ///
    ///     PreventSleeping.duration = 120; // for 2 minutes without input
    ///     PreventSleeping.duration = 0;   // reset to Device specific Screen.sleepTimeout setting
    ///
    /// After the duration has elapsed without input, the original Screen.sleepTimeout setting is restored.
    /// </summary>
    [AddComponentMenu("TordeRel/PreventSleeping")]
    public class PreventSleeping : MonoBehaviour
    {
        /// <summary>
        /// Applied in Awake only while no duration has been set yet.
        /// </summary>
        public float initialDurationSetInInspector;

        /// <summary>
        /// -1 means never activated. Setting 0 or less restores the saved timeout but leaves the
        /// value at 0, not -1.
        /// </summary>
        public static float duration
        {
            get { return _duration; }
            set
            {
                if (value <= 0)
                {
                    if (_duration > 0)
                    {
                        // only reset when it was active previously
                        _EnableOriginalSleepSettings();
                        _duration = 0;
                    }
                }
                else
                {
                    // Only the first activation saves Screen.sleepTimeout. Later activations go
                    // from 0, keep the saved value and the stale frame time, and restart the
                    // no-input count.
                    if (_duration < 0)
                        _Initialize();
                    else if (_duration == 0)
                        _Reset();
                    _duration = value;
                }
            }
        }

        public static bool isSleepModeDisabled { get; private set; }

        void Awake()
        {
            // Static state is shared, so a value set in code or by an earlier instance wins over
            // the inspector value.
            if (_duration < 0 && 
                initialDurationSetInInspector>0)
            {
                duration = initialDurationSetInInspector;
            }
        }

        static void _Initialize()
        {
            if (!_isInitialized)
            {
                _isInitialized = true;
                _originalSleepMode = Screen.sleepTimeout;
                _Reset();
            }
            _systemTimeLastFrame = Time.realtimeSinceStartup;
        }

        static void _Reset()
        {
            _timeWithoutInput = 0;
        }


        void Update()
        {
            if (duration <= 0)
                return; // disabled

            if (Time.frameCount % 3 != 0) // only check every 3 frames
                return;

            var systemTimeNow = Time.realtimeSinceStartup;
            // The clamp caps each check at 1 s, so a stale start time or a long hitch cannot end
            // the timeout at once. At 60 fps each check adds about 0.05 s.
            var elapsed = Mathf.Clamp(systemTimeNow - _systemTimeLastFrame, 0.0f, 1.0f); // seconds
            _systemTimeLastFrame = systemTimeNow;

            if (_IsAnyInput())
            {
                _Reset();
                _DisableSleeping();
            }
            else if (_timeWithoutInput < duration)
            {
                _timeWithoutInput += elapsed;

                if (_timeWithoutInput >= duration)
                    _EnableOriginalSleepSettings();
                else
                    _DisableSleeping();
            }
        }

        static void _EnableOriginalSleepSettings()
        {
            // Screen.sleepTimeout is written only when the state actually changes.
            if (isSleepModeDisabled)
            {
                Screen.sleepTimeout = _originalSleepMode;
                isSleepModeDisabled = false;
            }
        }

        static void _DisableSleeping()
        {
            if (!isSleepModeDisabled)
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                isSleepModeDisabled = true;
            }
        }


        bool _IsAnyInput()
        {
            return Input.touchCount > 0;
        }

        void OnApplicationFocus(bool hasFocus)
        {
            // Regaining focus restarts the no-input countdown, as a touch would.
            if (hasFocus)
                _Reset();
        }

        void OnDestroy()
        {
            _EnableOriginalSleepSettings();
        }

        static float _duration = -1f; // seconds
        static float _timeWithoutInput = 0; 
        static float _systemTimeLastFrame = 0;
        static int _originalSleepMode;
        static bool _isInitialized = false;
    }
}
