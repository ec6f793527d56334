using TMPro;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// Abstract text updater that supports automatic initialization
    /// </summary>
    public abstract class AUITextUpdater : InitializationBehaviour, IUITextUpdater
    {
        protected TextMeshProUGUI uiText { get; private set; }

        /// <inheritdoc />
        public void HandleTextUpdate(TextMeshProUGUI uiText, string lastText)
        {
            // The target is stored on every call, so one updater follows whichever text last used
            // it.
            this.uiText = uiText;
            UpdateText(lastText);
        }

        /// <summary>
        /// setup the visuals of the next update
        /// </summary>
        /// <param name="text">Last given text</param>
        protected virtual void UpdateText(string text)
        {
            uiText.text = StringHelper.Unescape(text);
        }
    }
}
