/*
 * Fills the TextMeshProUGUI on the same object with the subclass's GetText result whenever a
 * watched service changes, passing it to an updater that either writes it or animates it.
 */
using System.Collections;
using UnityEngine;
using TMPro;

namespace ZALVETIA.Essentials
{
	/// <inheritdoc />
	/// <summary>
	/// Extendable class for text-attributions
	/// </summary>
	public abstract class UIText : InitializationBehaviour
	{
		private static readonly UITextUpdaterDefault defaultUpdater = new UITextUpdaterDefault();
		/// <summary>
		/// One stateless default instance is shared by every UIText until an assigned textUpdater
		/// replaces it in AwakeEx.
		/// </summary>
		private IUITextUpdater _textUpdater = defaultUpdater;

		[SerializeField] private AUITextUpdater textUpdater;
		protected TextMeshProUGUI uiText;

		protected abstract string GetText();

		protected override IEnumerable AwakeEx()
		{
			yield return base.AwakeEx();
			uiText = GetComponent<TextMeshProUGUI>();
		    if (textUpdater != null)
		    {
		        _textUpdater = textUpdater;
		    }
		}

		protected override void OnServiceChanged()
		{
            base.OnServiceChanged();
			UpdateText();
		}

		protected void UpdateText() => _textUpdater?.HandleTextUpdate(uiText, GetText());
    }
}
