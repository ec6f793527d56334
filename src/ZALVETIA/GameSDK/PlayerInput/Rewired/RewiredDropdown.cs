/*
 * Lets a Unity or TextMeshPro dropdown be driven by input. Pointer clicks raise Perfomed, and
 * performing moves the selection forward by one option, wrapping around.
 */
using TMPro;
using UnityEngine.EventSystems;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
public class RewiredDropdown : RewiredSelectable, IPointerClickHandler
{
	public TMP_Dropdown Dropdown_TMP => Selectable as TMP_Dropdown;
	public UnityEngine.UI.Dropdown Dropdown => Selectable as UnityEngine.UI.Dropdown;

	public void OnPointerClick(PointerEventData eventData)
	{
		InvokePerformed();
	}

	protected override void _Perform()
	{
		if (!Performable)
			return;

		if (Dropdown_TMP != null)
			Dropdown_TMP.value = (Dropdown_TMP.value + 1) % Dropdown_TMP.options.Count;

		if (Dropdown != null)
			Dropdown.value = (Dropdown.value + 1) % Dropdown.options.Count;
	}
}
}
