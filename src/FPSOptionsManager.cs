/*
 * Keeps the selected frame-rate preset and exposes its target rate through
 * Config_Essentials.highFPSEval. Startup picks a name from the profile, the platform default or
 * the fallback, and SetFPSToPreset stores the matching preset. The name goes into the options
 * profile only for a non-forced choice that differs from the stored one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALVETIA.Essentials;
using UnityEngine;

public class FPSOptionsManager : SingletonInitializationBehaviour<FPSOptionsManager>
{
    [Serializable]
    public class DefaultFPSSettings
    {
        public PlatformHelper.Platform platform;
        public bool alwaysOverwrite;
        public string defaultPresetName = "30FPS";
    }

    [Serializable]
    public class FPSPreset
    {
        public string presetName;
        public string presetDisplayNameLokaKey;
        public int value;
    }

    public string defaultFPSFallback = "30FPS";
    public List<DefaultFPSSettings> defaults = new List<DefaultFPSSettings>();
    public List<FPSPreset> fpsPresets = new List<FPSPreset>();

    private FPSPreset _selectedFPSPreset;

    public FPSPreset SelectedFPSPreset
    {
        get => _selectedFPSPreset;
        set
        {
            if (_selectedFPSPreset == value)
                return;
            
            _selectedFPSPreset = value;
            optionsProfile.FpsPreset = _selectedFPSPreset.presetName;
            SetChanged();
        }
    }

    private OptionsProfile optionsProfile;

    private int FPS
    {
        get
        {
            // -1 means 999; 0 follows the display refresh rate, at least 60; other values are
            // clamped to 16..999. E.g. 0 on a 144 Hz display gives 144, on 50 Hz gives 60; 10
            // gives 16.
            switch (SelectedFPSPreset.value)
            {
                case -1:
                    return 999;
                case 0:
                    return Mathf.Clamp(Screen.currentResolution.refreshRate, 60, 999);
                default:
                    return Mathf.Clamp(SelectedFPSPreset.value, 16, 999);
            }
        }
    }

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out optionsProfile));

        // The lambda reads FPS on each call, so later selection changes take effect without
        // re-registering. FPS dereferences SelectedFPSPreset, so it must not be called before
        // SetFPSToPreset has chosen a preset.
        Config_Essentials.highFPSEval = () => FPS;

        PlatformHelper.Platform platform = PlatformHelper.GetPlatform(Application.platform);

        DefaultFPSSettings defaultSettings =
            defaults.FirstOrDefault(x => x.platform == platform);
        string presetName = optionsProfile.FpsPreset;
        if (defaultSettings != null)
        {
            if (defaultSettings.alwaysOverwrite || string.IsNullOrEmpty(presetName))
            {
                presetName = defaultSettings.defaultPresetName;
            }
        }

        // A name that no preset has (e.g. one stored before the presets were renamed) takes the
        // fallback as well, so a preset is selected for the evaluator.
        if (string.IsNullOrEmpty(presetName) || !fpsPresets.Any(x => x.presetName == presetName))
        {
            presetName = defaultFPSFallback;
        }

        SetFPSToPreset(presetName, defaultSettings != null ? defaultSettings.alwaysOverwrite : false);
    }


    public void SetFPSToPreset(string presetName)
    {
        SetFPSToPreset(presetName, false);
    }

    private void SetFPSToPreset(string presetName, bool isOverwrite)
    {
        FPSPreset fpsPreset =
            fpsPresets.FirstOrDefault(x => x.presetName == presetName);
        if (fpsPreset != null)
        {
            // A differing user choice goes through the property, which saves the name. A forced
            // default or a name equal to the profile's only sets the field. An unknown name
            // changes nothing.
            if (fpsPreset.presetName != optionsProfile.FpsPreset && !isOverwrite)
            {
                SelectedFPSPreset = fpsPreset;
                return;
            }

            _selectedFPSPreset = fpsPreset;
            SetChanged();
        }
    }
}
