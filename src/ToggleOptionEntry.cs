using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A toggle bound by reflection to a public bool property of OptionsManager. Clicks only mark the
/// entry as changed, and ApplyOption writes the toggle's state into the property.
/// </summary>
public class ToggleOptionEntry : AOptionEntry
{
	[SerializeField] private string optionPropertyName = "";
	private PropertyInfo optionProperty;
	/// <summary>
	/// This flag keeps each AddListener matched by exactly one RemoveListener across enable,
	/// disable and profile reloads.
	/// </summary>
	private bool callbackRegistered;
	private Toggle toggle;


	private void RegisterCallback()
	{
		if (callbackRegistered)
		{
			return;
		}

		callbackRegistered = true;
		toggle.onValueChanged.AddListener(ToggleChanged);
	}

	private void UnRegisterCallback()
	{
		if (!callbackRegistered)
		{
			return;
		}

		callbackRegistered = false;
		toggle.onValueChanged.RemoveListener(ToggleChanged);
	}


	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();

		toggle = GetComponentInChildren<Toggle>();
		optionProperty = typeof(OptionsManager).GetProperty(optionPropertyName);
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();
		RegisterCallback();
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();
		UnRegisterCallback();
	}

	private void ToggleChanged(bool arg0)
	{
		SetChanged();
	}

	protected override void CancelOption()
	{
	}

	protected override void ApplyOption()
	{
		optionProperty.SetValue(optionsManager, toggle.isOn);
	}

	protected override void SetValueFromProfile()
	{
		// The listener is detached while isOn is set from the profile, so the load is not reported
		// as a user change.
		UnRegisterCallback();
		toggle.isOn = (bool) optionProperty.GetValue(optionsManager);
		RegisterCallback();
	}

	public override bool SomethingToApply()
	{
		// The entry is pending only while the toggle differs from the stored property value.
		return (bool) optionProperty.GetValue(optionsManager) != toggle.isOn;
	}
}
