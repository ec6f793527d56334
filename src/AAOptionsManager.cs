/*
 * Chooses and applies the multisample anti-aliasing level from a list of named presets. On startup
 * it takes a preset name from the stored profile, the platform default or the fallback, in that
 * order of override rules. SetQualityToPreset records the matching preset, and SetQualitySettings
 * writes its sample count either to the URP asset of the active quality level or to
 * QualitySettings.antiAliasing. Setting selectedAAPreset also stores the preset name in the
 * options profile. Every OnServiceChanged re-applies the sample count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class AAOptionsManager : SingletonInitializationBehaviour<AAOptionsManager>
{
    [Serializable]
    public class DefaultAASettings
    {
        public PlatformHelper.Platform platform;
        public bool alwaysOverwrite;
        public string defaultPresetName = "2xMSAA";
    }

    [Serializable]
    public class AAPreset
    {
        public string presetName;
        public string presetDisplayNameLokaKey;
        public int value;
    }

    public string defaultAAFallback = "2xMSAA";

    [SerializeField] private List<DefaultAASettings> _defaults = new List<DefaultAASettings>();

    [SerializeField] private List<AAPreset> _aAPresets = new List<AAPreset>();

    private AAPreset _selectedAAPreset;

    [Injected] private OptionsProfile optionsProfile;

    [CheatGuiDisplayable(false, true, true)]
    public bool IsUsingSRP =>
        QualitySettings.GetRenderPipelineAssetAt(QualitySettings.GetQualityLevel()) != null;

    /// <summary>
    /// Only the asset assigned to the active quality level is checked; when it is not a URP asset,
    /// MSAA reads and writes QualitySettings.antiAliasing instead.
    /// </summary>
    [CheatGuiDisplayable(false, true, true)]
    public bool IsUsingURP =>
        (QualitySettings.GetRenderPipelineAssetAt(QualitySettings.GetQualityLevel()) as UniversalRenderPipelineAsset) !=
        null;

    [CheatGuiDisplayable(true, true, true)]
    public int MSAA
    {
        get
        {
            if (!IsUsingURP)
            {
                return QualitySettings.antiAliasing;
            }

            var urpAsset = QualitySettings.GetRenderPipelineAssetAt(QualitySettings.GetQualityLevel()) as UniversalRenderPipelineAsset;
            return urpAsset.msaaSampleCount;
        }
        set
        {
            if (IsUsingURP)
            {
                // The built-in path keeps 0 as is, but under URP a preset value of 0 is written as
                // msaaSampleCount 1.
                if (value == 0)
                {
                    //MSAA completely off is not supported in URP
                    value = 1;
                }

                var urpAsset = QualitySettings.GetRenderPipelineAssetAt(QualitySettings.GetQualityLevel()) as UniversalRenderPipelineAsset;
                urpAsset.msaaSampleCount = value;
            }
            else
            {
                QualitySettings.antiAliasing = value;
            }
        }
    }

    public AAPreset selectedAAPreset
    {
        get => _selectedAAPreset;
        set
        {
            // Reassigning the same preset returns early, so the profile is not rewritten and no
            // change is signalled.
            if (_selectedAAPreset == value)
                return;

            _selectedAAPreset = value;
            // Keeps the profile in step, so AwakeEx restores this choice next time unless the
            // platform default has alwaysOverwrite.
            optionsProfile.AAPreset = _selectedAAPreset.presetName;
            SetChanged();
        }
    }

    public List<DefaultAASettings> Defaults => _defaults;
    public List<AAPreset> AAPresets => _aAPresets;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out optionsProfile));

        PlatformHelper.Platform platform = PlatformHelper.GetPlatform(Application.platform);

        // A platform with no entry gets null, leaving only the profile value and then the
        // fallback.
        DefaultAASettings defaultSettings =
            _defaults.FirstOrDefault(x => x.platform == platform);
        string presetName = optionsProfile.AAPreset;
        if (defaultSettings != null)
        {
            // alwaysOverwrite makes the platform default win over a stored choice; otherwise it
            // only fills an empty one. E.g. a stored name with alwaysOverwrite false is kept.
            if (defaultSettings.alwaysOverwrite || string.IsNullOrEmpty(presetName))
            {
                presetName = defaultSettings.defaultPresetName;
            }
        }

        if (string.IsNullOrEmpty(presetName))
        {
            presetName = defaultAAFallback;
        }

        // The flag is passed on so a forced default is not written back into the profile.
        SetQualityToPreset(presetName, defaultSettings != null ? defaultSettings.alwaysOverwrite : false);
    }

    public void SetQualityToPreset(string presetName)
    {
        SetQualityToPreset(presetName, false);
    }

    private void SetQualityToPreset(string presetName, bool isOverwrite)
    {
        AAPreset aaPreset =
            _aAPresets.FirstOrDefault(x => x.presetName == presetName);
        if (aaPreset != null)
        {
            // Only a choice that differs from the profile and is not forced goes through the
            // property, which saves the name. Otherwise the field is set directly, leaving the
            // profile unchanged, and a change is still signalled.
            if (aaPreset.presetName != optionsProfile.AAPreset && !isOverwrite)
            {
                selectedAAPreset = aaPreset;
            }
            else
            {
                _selectedAAPreset = aaPreset;
                SetChanged();
            }
        }

        // Runs even when no preset matched the name, re-applying the previous selection or logging
        // an error if none is selected yet.
        SetQualitySettings();
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        SetQualitySettings();
    }

    public void SetQualitySettings()
    {
        if (selectedAAPreset == null)
        {
            Debug.LogError("AA settings not found!");
            return;
        }
        MSAA = selectedAAPreset.value;
    }
}
