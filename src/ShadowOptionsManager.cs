/*
 * Chooses a shadow preset at startup from the stored profile name, per-platform defaults and a
 * fallback name. It then writes that preset's shadow values to Unity's QualitySettings. Later
 * selections go through the selectedShadowPreset setter, which stores the preset name in the
 * profile and triggers reapplying.
 */
using System.Collections.Generic;
using System.Linq;
using ZALVETIA.Essentials;
using UnityEngine;

public class ShadowOptionsManager : SingletonInitializationBehaviour<ShadowOptionsManager>
{
	[System.Serializable]
	public class DefaultShadowSettings
	{
		public PlatformHelper.Platform platform;
		public bool alwaysOverwrite = false;
		public string defaultPresetName = "Medium";
	}

	public string defaultShadowFallback = "Medium";
	public List<DefaultShadowSettings> defaults = new List<DefaultShadowSettings>();
	public List<ShadowPreset> shadowPresets = new List<ShadowPreset>();

	private ShadowPreset _selectedShadowPreset;

	public ShadowPreset selectedShadowPreset
	{
		get { return _selectedShadowPreset; }
		set
		{
			// Assigning the preset that is already selected does nothing, so the profile is not
			// rewritten and no notification is sent.
			if (_selectedShadowPreset == value) return;

			_selectedShadowPreset = value;

			optionsProfile.ShadowPreset = _selectedShadowPreset.presetName;

			SetChanged();
		}
	}

	private OptionsProfile optionsProfile;

	protected override System.Collections.IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(
			base.AwakeEx(),
			base.GetService(out optionsProfile));

		var platform = PlatformHelper.GetPlatform(Application.platform);
		var defaultSettings = defaults.FirstOrDefault(x => x.platform == platform);
		var presetName = optionsProfile.ShadowPreset;
		if (defaultSettings != null)
		{
			// Example: with a stored "High" and a platform default of "Medium", "High" is kept
			// unless alwaysOverwrite is set. An empty stored name always takes the platform
			// default.
			if (defaultSettings.alwaysOverwrite || string.IsNullOrEmpty(presetName))
			{
				presetName = defaultSettings.defaultPresetName;
			}
		}

		if (string.IsNullOrEmpty(presetName))
		{
			presetName = defaultShadowFallback;
		}

		SetQualityToPreset(presetName, defaultSettings != null && defaultSettings.alwaysOverwrite);
	}

	public void SetQualityToPreset(string presetName)
	{
		SetQualityToPreset(presetName, false);
	}

	private void SetQualityToPreset(string presetName, bool isOverwrite)
	{
		var shadowPreset = shadowPresets.FirstOrDefault(x => x.presetName == presetName);
		if (shadowPreset != null)
		{
			// A forced platform default, or a name the profile already holds, bypasses the setter.
			// The profile is then left untouched, so a forced default is not saved into it.
			if (shadowPreset.presetName != optionsProfile.ShadowPreset && !isOverwrite)
			{
				selectedShadowPreset = shadowPreset;
			}
			else
			{
				_selectedShadowPreset = shadowPreset;
				SetChanged();
			}
		}
		
		// This runs even when no preset matched the name, reapplying whatever was selected before.
		SetQualitySettings();
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		SetQualitySettings();
	}

	public void SetQualitySettings()
	{
		if (selectedShadowPreset == null)
		{
			Debug.LogError("Shadow settings not found!");
			return;
		}

		// The preset's mapping for the current platform wins. Without one, the preset's fallback
		// values are used.
		var shadowMapping = selectedShadowPreset.mapping.FirstOrDefault(x => x.platform == PlatformHelper.GetPlatform(Application.platform));
		var shadowOptions = shadowMapping == null ? selectedShadowPreset.fallback : shadowMapping.shadowOptions; 

		
		// Each QualitySettings value is written only when it differs from the current one.
		if (QualitySettings.shadows != shadowOptions.shadowQuality)
		{
			QualitySettings.shadows = shadowOptions.shadowQuality;
		}

		if (QualitySettings.shadowResolution != shadowOptions.shadowResolution)
		{
			QualitySettings.shadowResolution = shadowOptions.shadowResolution;
		}

		if (QualitySettings.shadowProjection != shadowOptions.shadowProjection)
		{
			QualitySettings.shadowProjection = shadowOptions.shadowProjection;
		}
	}

	[System.Serializable]
	public class ShadowPreset
	{
		[System.Serializable]
		public class FXAssetContainer
		{
			public PlatformHelper.Platform platform;
			public ShadowOption shadowOptions;
		}

		public string presetName;
		/// <summary>
		/// The key is passed to Localizer.Text to produce the dropdown label.
		/// </summary>
		public string presetDisplayNameLokaKey;
		public ShadowOption fallback;
		public List<FXAssetContainer> mapping = new List<FXAssetContainer>();
	}
}
