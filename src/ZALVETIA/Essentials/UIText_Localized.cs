using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <inheritdoc />
    /// <summary>
    /// Automatically injects a <see cref="Localizer"/> reference.
    /// </summary>
    /// <typeparam name="T">Generic Source</typeparam>
    public abstract class UIText_Localized<T> : UIText<T, Localizer>
    {
    }

    /// <inheritdoc />
    /// <summary>
    /// Sets the UI-Text to its localized Version
    ///
    /// This is the default localization script for UI-texts
    /// </summary>
    public class UIText_Localized : UIText<Localizer>
    {
        [SerializeField] protected string key;

        /// <inheritdoc />
        protected override string GetText()
        {
            // An empty key shows empty text instead of asking the localizer.
            if (string.IsNullOrWhiteSpace(key))
                return "";

            return StringHelper.Unescape(Localizer.Text(key));
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// Sets the UI-Text to its localized Version where {0} is replaced with static value
    ///
    /// This script can be used for UI-texts where a part is a variable
    /// {0} can be part of the displayed text
    /// eg. "Result: {0}"
    /// </summary>
    public class UIText_Localized_StaticToken : UIText_Localized
    {
        [SerializeField] protected string tokenReplacement;

        /// <inheritdoc />
        protected override string GetText()
        {
            if (string.IsNullOrWhiteSpace(key))
                return "";
            // Only the literal "{0}" is replaced; other format tokens stay as they are.
            return  StringHelper.Unescape(Localizer.Text(key)).Replace("{0}", tokenReplacement);
        }
    }
}
