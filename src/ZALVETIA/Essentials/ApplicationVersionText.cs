using TMPro;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <inheritdoc />
    /// <summary>
    /// Sets the Text to the Application version
    /// </summary>
    public class ApplicationVersionText : UIText
    {
        [SerializeField] private string prefix = "v";
        
        /// <inheritdoc />
        protected override string GetText() => prefix + Config_Essentials.instance.ApplicationVersion + GetDebugText();

        /// <summary>
        /// Returns the Debug-Text depending on the build and setup
        /// </summary>
        /// <returns>Text</returns>
        private string GetDebugText()
        {
            // Release builds get no suffix, so the version text stays just the prefix and the
            // version.
            if (!Config_Essentials.DebugBuild)
                return "";
            // The colour tag only works with rich text enabled; otherwise it would show up
            // literally in the text.
            return uiText.richText ? "<color=#ff0000> (DEBUG)</color>" : " (DEBUG)";
        }
    }
}
