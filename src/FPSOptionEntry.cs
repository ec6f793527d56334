/*
 * Drives a dropdown of frame-rate presets on the options screen. After the services resolve, it
 * caches the child TMP_Dropdown and listens for user picks. Each localizer change refills the
 * options from the manager's preset list in order, so dropdown index i stands for fpsPresets[i],
 * and then selects the current preset. A pick only marks the entry changed; SelectedFPSPreset is
 * set only when the apply event reaches ApplyOption, and each enable resets the shown index from
 * the manager.
 */
using System.Collections;
using ZALVETIA.Essentials;
using TMPro;

public class FPSOptionEntry : AOptionEntry
{
    private TMP_Dropdown dropdown;
    [Injected] private Localizer localizer;

    [Injected] private FPSOptionsManager fPSOptionManager;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out fPSOptionManager, null, false, true, false),
            GetService(out localizer));

        dropdown = GetComponentInChildren<TMP_Dropdown>();
        dropdown.onValueChanged.AddListener(SelectionChanged);
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if (HasChanged(localizer))
        {
            dropdown.options.Clear();
            for (int i = 0; i < fPSOptionManager.fpsPresets.Count; i++)
            {
                string text = Localizer.Text(fPSOptionManager.fpsPresets[i].presetDisplayNameLokaKey);
                dropdown.options.Add(new TMP_Dropdown.OptionData(text));
            }

            dropdown.value = fPSOptionManager.fpsPresets.IndexOf(fPSOptionManager.SelectedFPSPreset);
            dropdown.RefreshShownValue();
        }
    }


    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        dropdown.onValueChanged.RemoveListener(SelectionChanged);
    }

    private void SelectionChanged(int arg0)
    {
        SetChanged();
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
    }

    protected override void ApplyOption()
    {
        // Depends on the index mapping built in OnServiceChanged.
        fPSOptionManager.SelectedFPSPreset = fPSOptionManager.fpsPresets[dropdown.value];
    }

    protected override void CancelOption()
    {
    }

    protected override void SetValueFromProfile()
    {
        dropdown.value = fPSOptionManager.fpsPresets.IndexOf(fPSOptionManager.SelectedFPSPreset);
        dropdown.RefreshShownValue();
    }

    public override bool SomethingToApply()
    {
        // E.g. selected preset at index 0 and dropdown at 2 gives true, so apply writes
        // fpsPresets[2].
        return fPSOptionManager.fpsPresets != null &&
               fPSOptionManager.fpsPresets.IndexOf(fPSOptionManager.SelectedFPSPreset) != dropdown.value;
    }
}
