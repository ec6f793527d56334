using TMPro;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// The standard Textupdater for UIText
    /// </summary>
	public class UITextUpdaterDefault : IUITextUpdater
	{
		/// <summary>
		/// Unescape is applied to the raw text before display.
		/// </summary>
		public void HandleTextUpdate(TextMeshProUGUI uiText, string lastText) =>
			uiText.text = StringHelper.Unescape(lastText);
	}
}
