/*
 * Shows a dropdown of ResolutionManager's supported resolutions, where each dropdown index points
 * into a local copy of that list. The options are rebuilt whenever the service changes. There is
 * something to apply when the selected index differs from the index of the current resolution, and
 * applying writes the chosen Resolution to CurrentAppResolution.
 */
using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using TMPro;
using UnityEngine;

public class ResolutionOptionEntry : AOptionEntry
{
    private List<Resolution> supportedResolutions;
    private TMP_Dropdown dropdown;

    [Injected] private ResolutionManager resolutionManager;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(out resolutionManager));

        dropdown = GetComponentInChildren<TMP_Dropdown>();
    }

    protected override void OnEnableEx()
    {
        // Refreshes the copy on every enable, so dropdown indices match the manager's current
        // list.
        supportedResolutions = resolutionManager.SupportedResolutions;

        base.OnEnableEx();
        dropdown.onValueChanged.AddListener(SelectionChanged);
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        dropdown.onValueChanged.RemoveListener(SelectionChanged);
    }

    private void SelectionChanged(int arg0)
    {
        SetChanged();
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        supportedResolutions = resolutionManager.SupportedResolutions;
        dropdown.options.Clear();
        for (var i = 0; i < supportedResolutions.Count; i++)
        {
            // A zero refresh rate comes from the manager's non-exclusive modes, so such entries
            // are labelled with the format "width x height".
            if (supportedResolutions[i].refreshRate != 0)
            {
                dropdown.options.Add(new TMP_Dropdown.OptionData(supportedResolutions[i].ToString()));
            }
            else
            {
                // If no refresh rate: for some reason the resolution.toString throws errors, hardcode format
                dropdown.options.Add(new TMP_Dropdown.OptionData($"{supportedResolutions[i].width} x {supportedResolutions[i].height}"));
            }
        }

        dropdown.value = GetCurrentResolutionIdx();
        dropdown.RefreshShownValue();
        SetChanged();
    }

    protected override void ApplyOption()
    {
        // The index is valid for the local copy because the options were built from it in the same
        // order.
        Resolution res = supportedResolutions[dropdown.value];
        resolutionManager.CurrentAppResolution = res;
    }

    protected override void CancelOption()
    {
    }

    protected override void SetValueFromProfile()
    {
        dropdown.value = GetCurrentResolutionIdx();
        dropdown.RefreshShownValue();
    }

    public override bool SomethingToApply()
    {
        // Stays false until the list has been taken on enable or on a service change.
        if (supportedResolutions == null)
            return false;
        return GetCurrentResolutionIdx() != dropdown.value;
    }

    /// <summary>
    /// Looks for an exact match first, then for a match on size only. For example, a current
    /// 1920x1080 at 60 finds a 1920x1080 entry with rate 0 on the second search. If neither search
    /// matches, it returns 0, the largest entry.
    /// </summary>
    public int GetCurrentResolutionIdx()
    {
        Resolution curRes = resolutionManager.CurrentAppResolution;
        int idx = supportedResolutions.IndexOf(x => x.width == curRes.width && x.height == curRes.height && x.refreshRate == curRes.refreshRate);
        if (idx != -1)
            return idx;

        idx = supportedResolutions.IndexOf(x => x.width == curRes.width && x.height == curRes.height);

        if (idx != -1)
            return idx;

        return 0;
    }
}
