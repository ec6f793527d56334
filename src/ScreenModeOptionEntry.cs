/*
 * Shows a dropdown of full-screen modes, with one option for each entry in screenModes, labelled
 * by localizing each entry's key. A dropdown index maps directly to a screenModes index. Applying
 * writes the chosen mode to ResolutionManager.FullScreenMode, which in turn rebuilds the
 * resolution list. Labels are rebuilt only when the localizer has changed, while the selection is
 * re-synced whenever either service changes.
 */
using ZALVETIA.Essentials;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

public class ScreenModeOptionEntry : AOptionEntry
{
    [Serializable]
    private class ScreenModeEntry
    {
        [SerializeField] private FullScreenMode _screenMode;
        public FullScreenMode ScreenMode { get { return _screenMode; } }
        [SerializeField] private string _lokaKey;
        public string LokaKey { get { return _lokaKey; } }

        public ScreenModeEntry(FullScreenMode screenMode)
        {
            _screenMode = screenMode;
        }
    }


    /// <summary>
    /// These three modes are the default and can be replaced in the inspector. A mode missing from
    /// this list has no dropdown option.
    /// </summary>
    [SerializeField] 
    private List<ScreenModeEntry> screenModes = new List<ScreenModeEntry>()
    {
        new(FullScreenMode.ExclusiveFullScreen),
        new(FullScreenMode.FullScreenWindow),
        new(FullScreenMode.Windowed),
    };
    private TMP_Dropdown dropdown;

    [Injected] private Localizer localizer;
    [Injected] private ResolutionManager resolutionManager;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(out localizer),
            GetService(out resolutionManager));
        dropdown = GetComponentInChildren<TMP_Dropdown>();

        // The listener is added once in awake and removed in OnDestroyEx, so it stays active while
        // the object is disabled.
        dropdown.onValueChanged.AddListener(SelectionChanged);
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        dropdown.onValueChanged.RemoveListener(SelectionChanged);
    }

    private void SelectionChanged(int idx)
    {
        SetChanged();
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        // Rebuilding the options clears them, so the selection has to be set again right after.
        if (HasChanged(localizer))
        {
            dropdown.options.Clear();
            for (var i = 0; i < screenModes.Count; i++)
            {
                var screenModeEntry = screenModes[i];

                dropdown.options.Add(new TMP_Dropdown.OptionData(Localizer.Text(screenModeEntry.LokaKey)));
            }

            dropdown.value = screenModes.IndexOf(x => x.ScreenMode == resolutionManager.FullScreenMode);
            dropdown.RefreshShownValue();
        }
    
        // Covers mode changes made elsewhere, for example an external switch that
        // ResolutionManager detected.
        if (HasChanged(resolutionManager))
        {
            dropdown.value = screenModes.IndexOf(x => x.ScreenMode == resolutionManager.FullScreenMode);
            dropdown.RefreshShownValue();
        }
    }

    public override bool SomethingToApply()
    {
        // True while the selected mode differs from the actual current mode.
        return resolutionManager.FullScreenMode != screenModes[dropdown.value].ScreenMode;
    }

    protected override void ApplyOption()
    {
        resolutionManager.FullScreenMode = screenModes[dropdown.value].ScreenMode;
    }

    protected override void CancelOption()
    {
    }

    protected override void SetValueFromProfile()
    {
        dropdown.value = screenModes.IndexOf(x => x.ScreenMode == resolutionManager.FullScreenMode);
        dropdown.RefreshShownValue();
    }
}
