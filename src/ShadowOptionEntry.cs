using ZALVETIA.Essentials;
using TMPro;
using UnityEngine;

/// <summary>
/// A dropdown option entry for shadow presets. Dropdown positions match
/// ShadowOptionsManager.shadowPresets indices one to one, so index 2 always means the third preset.
/// Choices are only marked as changed, and ApplyOption later writes the chosen preset to the
/// manager.
/// </summary>
public class ShadowOptionEntry : AOptionEntry
{
	private TMP_Dropdown dropdown;

	[Injected]
	private Localizer localizer;

	[Injected]
	private ShadowOptionsManager shadowOptionsManager;

	protected override System.Collections.IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(
			base.AwakeEx(),
			base.GetService(out shadowOptionsManager),
			base.GetService(out localizer));


		dropdown = GetComponentInChildren<TMP_Dropdown>();
		dropdown.onValueChanged.AddListener(SelectionChanged);


	}

	protected override void OnServiceChanged()
	{

		base.OnServiceChanged();

		// The list is rebuilt only when the localizer changes, so labels follow the language
		// without resetting on unrelated notifications.
		if (HasChanged(localizer))
		{
			dropdown.options.Clear();

			for (int i = 0; i < shadowOptionsManager.shadowPresets.Count; i++)
			{


				string text = Localizer.Text(shadowOptionsManager.shadowPresets[i].presetDisplayNameLokaKey);

				dropdown.options.Add(new TMP_Dropdown.OptionData(text));


			}
			
			// IndexOf gives -1 when the selected preset is not in the list.
			dropdown.value = shadowOptionsManager.shadowPresets.IndexOf(shadowOptionsManager.selectedShadowPreset);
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
		// This only flags the entry as changed. The manager is updated in ApplyOption.
		SetChanged();
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();
	}

	protected override void ApplyOption()
	{
		// Setting the manager's property stores the preset name in the profile and notifies
		// listeners, unless the same preset is chosen again.
		shadowOptionsManager.selectedShadowPreset = shadowOptionsManager.shadowPresets[dropdown.value];
	}

	protected override void CancelOption()
	{
	}

	protected override void SetValueFromProfile()
	{
		dropdown.value = shadowOptionsManager.shadowPresets.IndexOf(shadowOptionsManager.selectedShadowPreset);
	}

	public override bool SomethingToApply()
	{
		// The entry is pending when the dropdown index differs from the index of the preset
		// currently selected.
		return shadowOptionsManager.shadowPresets != null && shadowOptionsManager.shadowPresets.IndexOf(shadowOptionsManager.selectedShadowPreset) != dropdown.value;
	}
}
