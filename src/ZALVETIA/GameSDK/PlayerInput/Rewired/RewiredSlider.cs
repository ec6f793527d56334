/*
 * Lets a controller change a Unity Slider while its RewiredSelectable is selected, and reports the
 * end of such a change through the slider's EventTrigger. Button and axis delegates are added on
 * enable and removed on disable with matching arguments. Each delegate nudges Slider.value and
 * marks the frame as changed, and LateUpdate turns the first unchanged frame after a changed one
 * into a single OnEndDrag call.
 */
using System.Collections;
using ZALVETIA.Essentials;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
	public class RewiredSlider : RewiredSelectable
	{
		public UnityEngine.UI.Slider Slider => Selectable as UnityEngine.UI.Slider;

		/// <summary>
		/// ButtonPressed fires every frame while held, so this is the change per second. At 0.5 and
		/// 60 frames per second each frame adds about 0.0083, and a 0 to 1 slider takes two seconds
		/// to cross.
		/// </summary>
		[SerializeField] private float digitalChangePerSecond = 0.5f;
		
		[SerializeField] string rewiredButtonAction_Increase = "Right";
		[SerializeField] string rewiredButtonAction_Decrease = "Left";
		[SerializeField] string rewiredAxisAction = "Horizontal";
		protected override IEnumerable AwakeEx()
		{
			yield return base.AwakeEx();
			
			eventTrigger = GetComponent<EventTrigger>();
		}
		
		protected override void OnEnableEx()
		{
			base.OnEnableEx();
			
			if (!string.IsNullOrWhiteSpace(rewiredButtonAction_Increase))
			{
				player.AddInputEventDelegate(Increase, UpdateLoopType.Update, InputActionEventType.ButtonPressed, rewiredButtonAction_Increase);
			}

			if (!string.IsNullOrWhiteSpace(rewiredButtonAction_Decrease))
			{
				player.AddInputEventDelegate(Decrease, UpdateLoopType.Update, InputActionEventType.ButtonPressed, rewiredButtonAction_Decrease);
			}
			
			if (!string.IsNullOrWhiteSpace(rewiredAxisAction))
			{
				player.AddInputEventDelegate(AxisValueChanged, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, rewiredAxisAction);
			}
		}
		
		protected override void OnDisableEx()
		{
			base.OnDisableEx();
			
			if (!string.IsNullOrWhiteSpace(rewiredButtonAction_Increase))
			{
				player.RemoveInputEventDelegate(Increase, UpdateLoopType.Update, InputActionEventType.ButtonPressed, rewiredButtonAction_Increase);
			}

			if (!string.IsNullOrWhiteSpace(rewiredButtonAction_Decrease))
			{
				player.RemoveInputEventDelegate(Decrease, UpdateLoopType.Update, InputActionEventType.ButtonPressed, rewiredButtonAction_Decrease);
			}
			
			if (!string.IsNullOrWhiteSpace(rewiredAxisAction))
			{
				player.RemoveInputEventDelegate(AxisValueChanged, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, rewiredAxisAction);
			}
		}

		private void Increase(InputActionEventData obj)
		{
			if (Selected)
			{
				Slider.value += Time.deltaTime * digitalChangePerSecond;
				changed = true;
			}
		}

		private void Decrease(InputActionEventData obj)
		{
			if (Selected)
			{
				Slider.value -= Time.deltaTime * digitalChangePerSecond;
				changed = true;
			}
		}

		/// <summary>
		/// The axis scales the same rate, so a half-tilted stick moves at half speed. The
		/// just-inactive event still sets changed, so OnEndDrag fires one frame after the stick is
		/// released.
		/// </summary>
		private void AxisValueChanged(InputActionEventData obj)
		{
			if (Selected)
			{
				Slider.value += Time.deltaTime * obj.GetAxis() * digitalChangePerSecond;
				changed = true;
			}
		}
		
		bool lastChanged;
		bool changed = false;
		EventTrigger eventTrigger;
		void LateUpdate()
		{
			if (eventTrigger != null)
			{
				//Manual work around because of the annoying unity eventsystem bug : you only get one OnEndDrag - which does not justify the sliding to end
				if (!changed && lastChanged)
				{
					eventTrigger.OnEndDrag(new PointerEventData(EventSystem.current));
				}
			}
			
			lastChanged = changed;
			changed = false;
		}

	}
}
