/*
 * Tracks the RectTransform of each created decision slot and outputs the screen position of
 * whichever slot the source selects. The output is Vector3.zero when the source is unbound or the
 * slot is unregistered.
 */
using System.Collections.Generic;
using ZALVETIA.Essentials;
using GALDAVIA.TacticalMode;
using UnityEngine;

public class SelectedDecisionSlotToSlotRectPositionBinding : BindingToBinding<WaypointDecisionSlot, Vector3>
{
	private Dictionary<WaypointDecisionSlot, RectTransform> decisionSlots = new Dictionary<WaypointDecisionSlot, RectTransform>();

	public void RegisterDecisionSlot(WaypointDecisionSlot slot, RectTransform rectTransform)
	{
		// Duplicate registrations are ignored, so the first RectTransform is kept; registering the
		// selected slot refreshes the output at once.
		if (!this.decisionSlots.ContainsKey(slot))
		{
			this.decisionSlots.Add(slot, rectTransform);

			if (this.Source.IsBound && slot == this.Source.Data)
				this.UpdateBindingImmediate();
		}
	}

	public void ClearRegisteredSlots()
	{
		this.decisionSlots.Clear();
	}

	protected override Vector3 GetData(WaypointDecisionSlot source)
	{
		if (!this.Source.IsBound || !this.decisionSlots.TryGetValue(this.Source.Data, out var rect))
			return Vector3.zero;

		// Forcing a canvas update first lets the layout settle, so the position returned matches
		// where the slot has been arranged.
		Canvas.ForceUpdateCanvases();
		return rect.position;
	}
}
