/*
 * Drives a dropdown of anti-aliasing presets on the options screen. After the base setup and
 * services resolve, it caches the child TMP_Dropdown and listens for user picks. Each localizer
 * change rebuilds the option texts from the manager's preset list, so dropdown index i always
 * stands for AAPresets[i]. A pick only marks the entry changed; the manager's selection is written
 * only when the apply event reaches ApplyOption, and enabling the entry resets the shown value
 * from that selection.
 */
using System.Collections;
using ZALVETIA.Essentials;
using TMPro;

public class AAOptionEntry : AOptionEntry
{
    private TMP_Dropdown dropdown;
    [Injected] private Localizer localizer;
    [Injected] private AAOptionsManager aAOptionManager;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out aAOptionManager, null, false, true, false),
            GetService(out localizer));

        dropdown = GetComponentInChildren<TMP_Dropdown>();
        dropdown.onValueChanged.AddListener(SelectionChanged);
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        dropdown.onValueChanged.RemoveListener(SelectionChanged);
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if (HasChanged(localizer))
        {
            dropdown.options.Clear();
            for (int i = 0; i < aAOptionManager.AAPresets.Count; i++)
            {
                string text = Localizer.Text(aAOptionManager.AAPresets[i].presetDisplayNameLokaKey);
                dropdown.options.Add(new TMP_Dropdown.OptionData(text));
            }

            dropdown.value = aAOptionManager.AAPresets.IndexOf(aAOptionManager.selectedAAPreset);
            dropdown.RefreshShownValue();
        }
    }

    private void SelectionChanged(int arg0)
    {
        SetChanged();
    }

    protected override void ApplyOption()
    {
        // Relies on the index mapping kept by the rebuild in OnServiceChanged.
        aAOptionManager.selectedAAPreset = aAOptionManager.AAPresets[dropdown.value];
    }

    protected override void CancelOption()
    {
    }

    protected override void SetValueFromProfile()
    {
        dropdown.value = aAOptionManager.AAPresets.IndexOf(aAOptionManager.selectedAAPreset);
        dropdown.RefreshShownValue();
    }

    public override bool SomethingToApply()
    {
        // E.g. selected preset at index 1 and dropdown at 2 gives true; moving the dropdown back
        // to 1 clears the pending change.
        return aAOptionManager.AAPresets != null &&
               aAOptionManager.AAPresets.IndexOf(aAOptionManager.selectedAAPreset) != dropdown.value;
    }
}
