/*
 * Builds a two-part localized label. The first part is the text for key, with {0} replaced by the
 * bound episode number and wrapped in uppercase tags. It is followed by " - " and the localized
 * text of a level-pack key built from LevelPackLokaKeyPattern. AwakeEx waits for the base setup,
 * the named int binding and LevelsManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZALVETIA.Essentials;

public class EpisodeText : UIText_Localized
{
    [SerializeField]
    private string LevelPackLokaKeyPattern = "LC_LevelPack0{0}";

    [Injected]
    private IBinding<int> episodeNumberBinding;

    [SerializeField]
    private string episodeNumberBindingName = "";

    [Injected]
    private LevelsManager levelsManager;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll
        (
            base.AwakeEx(),
            GetService(out episodeNumberBinding, episodeNumberBindingName),
            GetService(out levelsManager)
        );
    }

    protected override string GetText()
    {
        // An empty or whitespace key yields an empty label without reading the episode binding.
        if(!string.IsNullOrWhiteSpace(key))
        {
            return $"<uppercase>{Localizer.Text(key).Unescape().Replace("{0}", episodeNumberBinding.Data.ToString())}</uppercase> - {Localizer.Text(LevelPackLokaKeyPattern.Replace("{0}", episodeNumberBinding.Data.ToString())).Unescape()}";
        }
        else
        {
            return "";
        }
    }

}
