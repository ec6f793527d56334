/*
 * Counts an integer in a TextMeshProUGUI from the value on screen to each new one over a set
 * duration. UpdateText parses the text handed in and sets DesiredValue, which restarts the clock,
 * and Update advances the count each frame until the duration has passed. While counting, it holds
 * a FrameRateController high frame-rate request, released when counting ends or the component is
 * disabled.
 */
using System.Collections;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <inheritdoc />
    /// <summary>
    /// ITextUpdater that animates from the last value to the new one after <see cref="duration"/>
    /// </summary>
    public class UITextUpdaterIntAnimator : AUITextUpdater
    {
        /// <summary>
        /// Seconds of scaled game time, since Update adds Time.deltaTime; zero or less jumps
        /// straight to the target.
        /// </summary>
        [SerializeField] private float duration = 1f;

        [SerializeField, Tooltip("x -> [0,1] normalized duration, y -> [0,1] interpolant")]
        private AnimationCurve curve = new AnimationCurve(
            new Keyframe(0f, 0f),
            new Keyframe(1f, 1f))
        {
            preWrapMode = WrapMode.Clamp,
            postWrapMode = WrapMode.Clamp
        };
        /// <summary>
        /// Localization key whose text has {0} replaced by the current number; left blank, only the
        /// bare number is shown.
        /// </summary>
        [SerializeField, Tooltip("Optional")]
        private string wildcardLokaKey;
        private string localizedWildcard;
        private int startValue;
        private int currentValue;

        private int _desiredValue;
        private int DesiredValue
        {
            get => _desiredValue;
            set
            {
                // An equal value is ignored, so repeating the same text neither restarts the count
                // nor requests high frame rate again.
                if(_desiredValue == value) return;
                currentTime = 0f;
                // Starting from currentValue rather than the old target lets a value arriving
                // mid-count continue from what is shown; for example, counting 0 to 100 and
                // receiving 50 at 40 counts from 40 to 50.
                startValue = currentValue;
                _desiredValue = value;
                Updating = true;
                UpdateTextNow();
            }
        }

        private bool _updating;
        private bool Updating
        {
            get => _updating;
            set
            {
                if (_updating == value) return;
                _updating = value;
                if (value)
                {
                    FrameRateController.BeginRequestHighFPS();
                }
                else
                {
                    FrameRateController.EndRequestHighFPS();
                }
            }
        }

        private float currentTime;

        /// <inheritdoc />
        protected override IEnumerable AwakeEx()
        {
            yield return base.AwakeEx();
            if (!string.IsNullOrWhiteSpace(wildcardLokaKey))
            {
                // The Localizer is awaited only when a wildcard key is set, so plain counters do
                // not wait on it.
                yield return GetService(out Localizer _);
            }
        }
        
        /// <inheritdoc />
        protected override void OnServiceChanged()
        {
            base.OnServiceChanged();
            if (!string.IsNullOrWhiteSpace(wildcardLokaKey))
            {
                localizedWildcard = Localizer.Text(wildcardLokaKey);
            }
            else
            {
                localizedWildcard = null;
            }

            // Redraws at once so a language change shows up without a new value, once a text has
            // been handed over (uiText is null before the first HandleTextUpdate).
            if (uiText != null) UpdateTextNow();
        }

        /// <inheritdoc />
        protected override void OnDisableEx()
        {
            base.OnDisableEx();
            currentTime = 0f;
            currentValue = 0;
            // currentValue is zeroed first so that this setter starts from 0; Updating is cleared
            // afterwards because the setter turns it on, which would otherwise keep the high
            // frame-rate request.
            DesiredValue = 0;
            startValue = 0;
            Updating = false;
        }

        /// <inheritdoc />
        protected override void UpdateText(string text)
        {
            if (!int.TryParse(text, out var number))
            {
                // Text that is not an int is written through the base path unchanged, leaving the
                // current count untouched.
                Debug.LogError($"[{nameof(UITextUpdaterIntAnimator)}] Unable to parse {StringHelper.Quoted(text)} to int!");
                base.UpdateText(text);
                return;
            }
            DesiredValue = number;
        }

        private void Update()
        {
            if(!Updating) return;
            // Counting stops one frame after currentTime passes duration; the previous
            // UpdateTextNow has already drawn the exact target because delta clamps to 1.
            if (currentTime > duration)
            {
                Updating = false;
                return;
            }

            currentTime += Time.deltaTime;
            UpdateTextNow();
        }

        private void UpdateTextNow()
        {
            // A duration of 0 shows the final value at once; Clamp01 and the delta==1 case keep the
            // final value exact. For example, start 10, target 20, delta 0.5 on a linear curve gives 15.
            var delta = duration > 0 ? Mathf.Clamp01(currentTime / duration) : 1f;
            currentValue = Mathf.RoundToInt(Mathf.Lerp(startValue, DesiredValue, delta == 1f ? 1f : curve.Evaluate(delta)));
            if (string.IsNullOrWhiteSpace(localizedWildcard))
            {
                uiText.text = currentValue.ToString();
            }
            else
            {
                uiText.text = localizedWildcard.Replace("{0}", currentValue.ToString());
            }
        }
    }
}
