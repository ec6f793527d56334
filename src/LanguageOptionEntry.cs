/*
 * Language dropdown that applies a choice at once instead of waiting for apply: the apply, cancel
 * and profile hooks are empty, and SomethingToApply returns false. On a localizer change it lists
 * each available localization with its flag, marks the auto language with an asterisk, and selects
 * the current language. A pick maps the shown text back to a language id through languageMapping
 * and writes it to OptionsManager.SelectedLanguage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALVETIA.Essentials;
using TMPro;

public class LanguageOptionEntry : AOptionEntry
{
    private TMP_Dropdown dropdown;
    /// <summary>
    /// Set while a pick is being written, so a localizer change raised during that write skips the
    /// rebuild.
    /// </summary>
    private bool changing = false;

    [Injected]
    private ConfigurableLocalizer localizer;

    private struct LangMapping
    {
        public Localizer.LanguageId locaId;
        public string shownText;
    }

    private List<LangMapping> languageMapping = new List<LangMapping>();

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out localizer));

        dropdown = GetComponentInChildren<TMP_Dropdown>();
        dropdown.onValueChanged.AddListener(SelectionChanged);
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if (HasChanged(localizer))
        {
            if (!changing)
            {
                dropdown.options.Clear();
                var languages = localizer.AvailableLocalizations;
                TMP_Dropdown.OptionData optionData = null;
                foreach (var language in languages)
                {
                    var shownText =
                        $"{language.LocalizedLanguageName}{(language.LanguageId == LanguageSelector.AutoLanguageId ? "*" : "")}";
                    languageMapping.Add(new LangMapping() { locaId = language.LanguageId, shownText = shownText });
                    var option = new TMP_Dropdown.OptionData(shownText) { image = language.Flag };
                    dropdown.options.Add(option);

                    if (language.LanguageId == localizer.CurrentLanguage)
                        optionData = option;
                }

                // If no listed language is the current one, optionData stays null and IndexOf
                // gives -1.
                dropdown.value = dropdown.options.IndexOf(optionData);
                dropdown.RefreshShownValue();
            }
        }
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        dropdown.onValueChanged.RemoveListener(SelectionChanged);
    }

    private void SelectionChanged(int index)
    {
        changing = true;
        // Reads dropdown.value, which holds the new index when onValueChanged calls this.
        var selected = dropdown.options[dropdown.value];
        optionsManager.SelectedLanguage = languageMapping.First(x => x.shownText == selected.text).locaId;
        changing = false;
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
    }

    protected override void ApplyOption()
    {
        //Not needed
    }

    protected override void CancelOption()
    {
        //Not needed
    }

    protected override void SetValueFromProfile()
    {
        //Not needed
    }
    
    public override bool SomethingToApply()
    {
        return false;
    }
}
