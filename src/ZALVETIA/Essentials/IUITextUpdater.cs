using TMPro;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// Puts a text produced by a UIText onto its TextMeshPro text, e.g. at once or animated.
    /// </summary>
    public interface IUITextUpdater
    {
        /// <summary>
        /// Shows <paramref name="lastText"/> on <paramref name="uiText"/>
        /// </summary>
        void HandleTextUpdate(TextMeshProUGUI uiText, string lastText);
    }
}
