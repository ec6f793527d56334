/*
 * Central hub for the options screen. On startup it keeps only the entries listed for the running
 * platform and registers Config_GameSDK delegates that read volumes and digital sensitivities from
 * the options profile. SaveOptions and CancelOptions raise the apply or cancel event to the
 * subscribed entries, then signal a change. While enabled, each options profile change is
 * forwarded as a change of this manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK;
using UnityEngine;

public class OptionsManager : SingletonInitializationBehaviour<OptionsManager>
{
    public event Action OnApplyOptions;
    public event Action OnCancelOptions;
    public List<OptionEntry> PlatformEntries { get; private set; } = new List<OptionEntry>();

    /// <summary>
    /// Serialized but hidden from the inspector; AwakeEx filters it into PlatformEntries, so it
    /// must be non-null by then.
    /// </summary>
    [HideInInspector]
    public List<OptionEntry> optionsEntries;

    [Injected] private OptionsProfile optionsProfile;

    public float MusicVolume
    {
        get => optionsProfile.MusicVolume;
        set => optionsProfile.MusicVolume = value;
    }

    public float SFXVolume
    {
        get => optionsProfile.EffectVolume;
        set => optionsProfile.EffectVolume = value;
    }

    public float VoiceVolume
    {
        get => optionsProfile.VoiceVolume;
        set => optionsProfile.VoiceVolume = value;
    }

    public float DigitalCursorSensitivity
    {
        get => optionsProfile.DigitalCursorSensitivity;
        set => optionsProfile.DigitalCursorSensitivity = value;
    }
    public float DigitalPanSensitivity
    {
        get => optionsProfile.DigitalPanSensitivity;
        set => optionsProfile.DigitalPanSensitivity = value;
    }
    public float DigitalZoomSensitivity
    {
        get => optionsProfile.DigitalZoomSensitivity;
        set => optionsProfile.DigitalZoomSensitivity = value;
    }

    public bool ShowNotifications
    {
        get => optionsProfile.ShowNotifications;
        set => optionsProfile.ShowNotifications = value;
    }

    /// <summary>
    /// Not kept in the options profile; it reads and writes LanguageSelector directly, bypassing
    /// the apply and cancel events.
    /// </summary>
    public Localizer.LanguageId SelectedLanguage
    {
        get => LanguageSelector.SelectedLanguage;
        set => LanguageSelector.SelectedLanguage = value;
    }

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out optionsProfile));

        PlatformHelper.Platform platform = PlatformHelper.GetPlatform(Application.platform);
        PlatformEntries = optionsEntries.Where(x => x.available.Contains(platform)).ToList();

        // The delegates read the profile at call time, so later profile edits are seen without
        // registering again.
        Config_GameSDK.digitalCursorSensitivityEval = () => DigitalCursorSensitivity;
        Config_GameSDK.digitalPanSensitivityEval = () => DigitalPanSensitivity;
        Config_GameSDK.digitalZoomSensitivityEval = () => DigitalZoomSensitivity;
        Config_GameSDK.musicVolumeEval = () => MusicVolume;
        Config_GameSDK.sFXVolumeEval = () => SFXVolume;
        Config_GameSDK.voiceVolumeEval = () => VoiceVolume;
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        // Paired with the removal in OnDisableEx, so a disabled manager stops forwarding profile
        // changes.
        optionsProfile.Changed += OptionsProfile_Changed;
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        optionsProfile.Changed -= OptionsProfile_Changed;
    }

    private void OptionsProfile_Changed(IDependencyObject obj)
    {
        SetChanged();
    }

    public void SaveOptions()
    {
        // Entries apply their pending edits first; the change signal afterwards lets dependents
        // re-read the new state.
        OnApplyOptions?.Invoke();
        SetChanged();
    }

    public void CancelOptions()
    {
        OnCancelOptions?.Invoke();
        SetChanged();
    }
}
