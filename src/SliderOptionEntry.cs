using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A slider bound by reflection to the public float property of OptionsManager named in
/// optionPropertyName. Every slider move writes the value at once, so there is never anything left
/// for ApplyOption to do.
/// </summary>
public class SliderOptionEntry : AOptionEntry
{
	[SerializeField] private string optionPropertyName = "";
	private Slider slider;
	private PropertyInfo optionProperty;


	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();
		slider = GetComponentInChildren<Slider>();
		// The name must match the property exactly. The property's value must be a float for the
		// cast when reading it.
		optionProperty = typeof(OptionsManager).GetProperty(optionPropertyName);
	}

	protected override void CancelOption()
	{
	}

	protected override void ApplyOption()
	{
	}

	protected override void SetValueFromProfile()
	{
		slider.value = (float) optionProperty.GetValue(optionsManager);
		// The listener is attached after the value is set, so loading the profile value does not
		// write it back.
		slider.onValueChanged.AddListener(SaveValue);
	}

	private void SaveValue(float value)
	{
		optionProperty.SetValue(optionsManager, slider.value);
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();
		slider.onValueChanged.RemoveListener(SaveValue);
	}

	/// <summary>
	/// Changes are saved immediately, so nothing is ever pending.
	/// </summary>
	public override bool SomethingToApply()
	{
		return false;
	}
}
