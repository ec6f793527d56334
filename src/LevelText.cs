/*
 * Formats a level label from baseString, which is localized first unless baseStringLocalized is
 * off. It replaces {0} with the package-formatted level number, {1} with the localized level name
 * and {2} with the localized description. While unbound, it shows "Not Bound".
 */
using UnityEngine;
using ZALVETIA.Essentials;

public class LevelText : UIText<IBinding<Level>, LevelsManager, Localizer>
{
    #region serialized fields

    [SerializeField]
    private string baseString;

    [SerializeField]
    private bool baseStringLocalized = true;

    #endregion

    #region protected methods

    protected override string GetText()
    {
        if(!Source.IsBound)
        {
            return "Not Bound";
        }

        string s;

        if (baseStringLocalized)
        {
            s = Localizer.Text(baseString);
        }
        else
        {
            s = baseString;
        }

        // Only the placeholders that are present get resolved, so a string like "Level {0}" costs
        // no name or description lookup; Replace fills every occurrence.
        if(s.Contains("{0}"))
        {
            s = s.Replace("{0}", Source2.GetLevelNumberPackageFormatted(Source.Data));
        }
        if(s.Contains("{1}"))
        {
            s = s.Replace("{1}", Localizer.Text(Source.Data.LevelNameLokaKey));
        }
        if (s.Contains("{2}"))
        {
            s = s.Replace("{2}", Localizer.Text(Source.Data.LevelDescriptionLokaKey));
        }

        return s;
    }

    #endregion

}
