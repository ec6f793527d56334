/*
 * Holds the currently selected RewiredSelectable and mirrors each new selection by calling its
 * Select. When the last pointer was a controller, it also moves Unity's EventSystem selection to
 * the element. A pointer type change re-applies that EventSystem selection, and disabling clears
 * the held selectable.
 */
using ZALVETIA.Essentials;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
public class RewiredSelectableRootBinding : RootBinding<RewiredSelectable>
{
	protected override void OnEnableEx()
	{
		base.OnEnableEx();
		PointerTypeManager.instance.OnInputTypeChanged += Instance_OnInputTypeChanged;
	}
	
	protected override void OnDisableEx()
	{
		base.OnDisableEx();
		SetImmediate(null);

		if (PointerTypeManager.DoesSingletonInstanceExist(false))
			PointerTypeManager.instance.OnInputTypeChanged -= Instance_OnInputTypeChanged;
	}

	private void Instance_OnInputTypeChanged()
	{
		if (Data == null)
			return;
		
		EventSystemSelect(Data);
	}

	protected override void DataChanges(RewiredSelectable before, RewiredSelectable after)
	{
		base.DataChanges(before, after);

		if (after != null)
		{
			after.Select();
			EventSystemSelect(after);
		}
	}
	
	private void EventSystemSelect(RewiredSelectable selectable)
	{
		if (PointerTypeManager.instance.LastPointerType == PointerTypeManager.PointerType.CONTROLLER)
		{
			// Clearing first makes the following Select a fresh selection even when the object was
			// already selected.
			EventSystem.current.SetSelectedGameObject(null);
			selectable.Selectable.Select();
		}
	}

}
}
