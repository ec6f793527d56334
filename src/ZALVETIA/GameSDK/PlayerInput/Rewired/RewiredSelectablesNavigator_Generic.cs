/*
 * Moves a selection between registered RewiredSelectables from Rewired input for player 0, and
 * keeps the shared selected-selectable binding in step with Unity's EventSystem selection. The
 * input callbacks added in Activate only add up a direction vector. LateUpdate uses that vector
 * once per frame: it first reconciles the binding with the EventSystem, then calls TryNavigate,
 * which tries the Unity navigation chain and then a screen-space search along a ray from the
 * current selection. A static priority shared by all navigators decides which one may force its
 * selection into the EventSystem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Math;
using CheatGui = ZALVETIA.Essentials.CheatGui;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZALVETIA.GameSDK.PlayerInput.Rewired
{
	public class RewiredSelectablesNavigator_Generic : InputFocusStackChecker, IRewiredSelectablesNavigator
	{
		#region Multiple Navigators Management
		
		/// <summary>
		/// Highest eventSystemSelectPriority among navigators that reached the forcing step in
		/// LateUpdate, and only a navigator whose priority equals it forces selection. It starts at
		/// 0 and is raised with Mathf.Max, so a priority of -1 never matches: Max(0, -1) = 0.
		/// </summary>
		static int currentHighestEventSystemSelectionPriority = 0;

		[SerializeField, Tooltip("When more Navigators are active at a given time - the one with highest priority will ensure that the selected RewiredSelectable keeps selected in Unity-EventSystem.\n -1 to disable force-selection")] 
		int eventSystemSelectPriority = 0;
		
		#endregion

		#region Navigation Settings
		
		[SerializeField, Tooltip("When true it will try to find a RewiredSelectable via Unity EventSystem-Navigation (first)")] 
		bool eventSystemNavigation = true;
		[SerializeField, Tooltip("When true it will try to find a RewiredSelectable via ScreenSpace-Lookup (second)")] 
		bool screenSpaceNavigation = true;

		[SerializeField, Tooltip("When no selectable is selected this will search for a new selectable an select it")]
		bool autoSearchSelectable = true;
		
		#endregion
		
		#region Input
		
		/// <summary>
		/// An empty or whitespace action name skips that delegate in both Activate and DeActivate.
		/// Removal uses the current name, so renaming an action while active leaves the old
		/// delegate registered.
		/// </summary>
		[SerializeField] string submitAction = "Submit"; 

		[SerializeField] string digitalUpAction = "Up";
		[SerializeField] string digitalDownAction = "Down";
		[SerializeField] string digitalLeftAction = "Left";
		[SerializeField] string digitalRightAction = "Right";

		[SerializeField] string analogHorizontalAction = "Horizontal";
		[SerializeField] string analogVerticalAction = "Vertical";
		#endregion
		
		#region Gui / Camera
		
		[SerializeField] 
		Camera _camera;

		[SerializeField, Tooltip("When Camera == null the script will search for a camera with this tag or use Camera.main if not set")]
		string lookupCameraTag = "GUICamera";
		
		/// <summary>
		/// Resolves the camera lazily and caches it in _camera. The order is the serialized camera,
		/// then the Camera on the first object tagged lookupCameraTag, then Camera.main, then the
		/// first of Camera.allCameras.
		/// </summary>
		public Camera Camera
		{
			get
			{
				if (_camera == null && !string.IsNullOrEmpty(lookupCameraTag))
				{
					var lookupCameraObj = GameObject.FindGameObjectWithTag(lookupCameraTag);
					if (lookupCameraObj != null)
					{
						_camera = lookupCameraObj.GetComponent<Camera>();
					}
				}
				
				if (_camera == null) 
					_camera = Camera.main;

				if (_camera == null)
					_camera = Camera.allCameras[0];

				return _camera;
			}
		}
		#endregion
		
		#region State

		Player player;
		/// <summary>
		/// An entry with a null selectable is the struct's default value, and the search code
		/// treats it as "none found".
		/// </summary>
		List<ScreenPosSelectable> registeredSelectables = new List<ScreenPosSelectable>();
		/// <summary>
		/// Sum of this frame's direction events; Right plus Up in one frame gives (1, 1).
		/// </summary>
		Vector2 navigationInput;
		/// <summary>
		/// Set after a navigation step or a new selection, and stays set until a frame with zero
		/// input, so one push or stick tilt moves only one step.
		/// </summary>
		bool navigated;
		/// <summary>
		/// Set by the digital handlers and lets TryNavigate make four increasingly lenient passes
		/// instead of one.
		/// </summary>
		bool digitalNavigationInput;
		bool unhandledInput;
		
		[SerializeField] string selectedRewiredSelectableBindingName = "SelectedRewiredSelectable"; 
		[Injected] protected RewiredSelectableRootBinding selectedRewiredSelectableBinding;
		
		public RewiredSelectable SelectedSelectable => selectedRewiredSelectableBinding.Data;
		#endregion
		#region Init
		/// <summary>
		/// Player 0 is fetched only after the base class and binding service are ready; Activate
		/// and DeActivate dereference player.
		/// </summary>
		protected override IEnumerable AwakeEx()
		{
			yield return
				InitializationBehaviour.WaitAll(
					base.AwakeEx(),
					GetService<RewiredSelectableRootBinding>(out selectedRewiredSelectableBinding, selectedRewiredSelectableBindingName)
				);
		
			player = ReInput.players.GetPlayer(0);
		}
		
		/// <summary>
		/// A duplicate is ignored, so Perfomed is subscribed once; performing the selectable, for
		/// example by a click, makes it the bound selection.
		/// </summary>
		public void Register(RewiredSelectable selectable)
		{
			if (registeredSelectables.IndexOf(x => x.selectable == selectable) != -1)
			{
				return;
			}
			
			var screenPosSelectable = new ScreenPosSelectable(selectable, this);
			registeredSelectables.Add(screenPosSelectable);
			
			selectable.Perfomed += Selectable_Perfomed;
		}

		public void Unregister(RewiredSelectable selectable)
		{
			var index = registeredSelectables.IndexOf(x => x.selectable == selectable);
			if (index == -1)
			{
				return;
			}

			// Clears the EventSystem selection when it is this control's object, so the
			// EventSystem does not keep a control this navigator no longer tracks.
			if (EventSystem.current != null)
			{
				if (selectable.Selectable != null)
				{
					if (EventSystem.current.currentSelectedGameObject == selectable.Selectable.gameObject)
					{
						EventSystem.current.SetSelectedGameObject(null);
					}
				}
			}
			
			registeredSelectables[index].selectable.Perfomed -= Selectable_Perfomed;
			registeredSelectables.RemoveAt(index);
		}

		private void Selectable_Perfomed(RewiredSelectable selectable)
		{
			selectedRewiredSelectableBinding.SetImmediate(selectable);
		}
		
		/// <summary>
		/// Digital directions and Submit fire only on the press frame, while analog axes fire every
		/// frame they are active and once more when they return to rest.
		/// </summary>
		protected override void Activate()
		{
			if (!string.IsNullOrWhiteSpace(submitAction))
			{
				player.AddInputEventDelegate(Submit, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, submitAction);
			}

			if (!string.IsNullOrWhiteSpace(digitalUpAction))
			{
				player.AddInputEventDelegate(Navigation_Up, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, digitalUpAction);
			}
			
			if (!string.IsNullOrWhiteSpace(digitalDownAction))
			{
				player.AddInputEventDelegate(Navigation_Down, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, digitalDownAction);
			}
			
			if (!string.IsNullOrWhiteSpace(digitalLeftAction))
			{
				player.AddInputEventDelegate(Navigation_Left, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, digitalLeftAction);
			}
			
			if (!string.IsNullOrWhiteSpace(digitalRightAction))
			{
				player.AddInputEventDelegate(Navigation_Right, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, digitalRightAction);
			}
			
			
			if (!string.IsNullOrWhiteSpace(analogHorizontalAction))
			{
				player.AddInputEventDelegate(Navigation_Analog_X, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, analogHorizontalAction);
			}
			
			if (!string.IsNullOrWhiteSpace(analogVerticalAction))
			{
				player.AddInputEventDelegate(Navigation_Analog_Y, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, analogVerticalAction);
			}
		}

		protected override void DeActivate()
		{
			// Releases the forcing slot only if this navigator held it; the remaining active
			// navigators raise it again through Mathf.Max in their next LateUpdate.
			if (currentHighestEventSystemSelectionPriority == eventSystemSelectPriority)
			{
				currentHighestEventSystemSelectionPriority = 0;
			}
			
			if (!string.IsNullOrWhiteSpace(submitAction))
			{
				player.RemoveInputEventDelegate(Submit, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, submitAction);
			}

			if (!string.IsNullOrWhiteSpace(digitalUpAction))
			{
				player.RemoveInputEventDelegate(Navigation_Up, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, digitalUpAction);
			}
			
			if (!string.IsNullOrWhiteSpace(digitalDownAction))
			{
				player.RemoveInputEventDelegate(Navigation_Down, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, digitalDownAction);
			}
			
			if (!string.IsNullOrWhiteSpace(digitalLeftAction))
			{
				player.RemoveInputEventDelegate(Navigation_Left, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, digitalLeftAction);
			}
			
			if (!string.IsNullOrWhiteSpace(digitalRightAction))
			{
				player.RemoveInputEventDelegate(Navigation_Right, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, digitalRightAction);
			}

			if (!string.IsNullOrWhiteSpace(analogHorizontalAction))
			{
				player.RemoveInputEventDelegate(Navigation_Analog_X, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, analogHorizontalAction);
			}
			
			if (!string.IsNullOrWhiteSpace(analogVerticalAction))
			{
				player.RemoveInputEventDelegate(Navigation_Analog_Y, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, analogVerticalAction);
			}
		}
		#endregion
		
		#region Input Handling

		void Submit(InputActionEventData obj)
		{
			if (selectedRewiredSelectableBinding.IsBound)
			{
				if (selectedRewiredSelectableBinding.Data.Performable)
				{
					selectedRewiredSelectableBinding.Data.Perform();
				}
			}	
		}

		/// <summary>
		/// X and Y arrive as separate events and add into navigationInput, so a diagonal stick
		/// yields one combined vector.
		/// </summary>
		void Navigation_Analog_Y(InputActionEventData obj)
		{
			NavigationInput(new Vector2(0, obj.GetAxis()));
		}

		void Navigation_Analog_X(InputActionEventData obj)
		{
			NavigationInput(new Vector2(obj.GetAxis(), 0));
		}
		
		void Navigation_Up(InputActionEventData obj)
		{ 
			digitalNavigationInput = true;
			NavigationInput(new Vector2(0, 1));
		}
		
		void Navigation_Down(InputActionEventData obj)
		{ 
			digitalNavigationInput = true;
			NavigationInput(new Vector2(0, -1));
		}
		
		void Navigation_Left(InputActionEventData obj)
		{ 
			digitalNavigationInput = true;
			NavigationInput(new Vector2(-1, 0)); 
		}
		
		void Navigation_Right(InputActionEventData obj)
		{ 
			digitalNavigationInput = true;
			NavigationInput(new Vector2(1, 0)); 
		}

		void NavigationInput(Vector2 direction)
		{
			if (Active)
			{
				unhandledInput = true;
				navigationInput += direction;
			}
			else
			{
				unhandledInput = false;
				navigationInput = Vector2.zero;
			}
			
		}

		/// <summary>
		/// The finally block clears this frame's input on every path, including each early return,
		/// so no input carries into the next frame.
		/// </summary>
		private void LateUpdate()
		{
			try
			{
				if (!Active)
					return;

				if (registeredSelectables.Count == 0)
					return;
			
				// A selection that can no longer be performed is dropped first, even while the
				// mouse is in use.
				if (selectedRewiredSelectableBinding.IsBound)
				{
					if (!selectedRewiredSelectableBinding.Data.Performable)
					{
						selectedRewiredSelectableBinding.SetImmediate(null);
					}
				}

				// Under mouse control there is no forcing or navigation, and this navigator claims
				// no priority.
				if (PointerTypeManager.instance.LastPointerType == PointerTypeManager.PointerType.MOUSE)
					return;
			
				currentHighestEventSystemSelectionPriority = Mathf.Max(currentHighestEventSystemSelectionPriority, eventSystemSelectPriority);

				var eventSystemSelectedGo = EventSystem.current.currentSelectedGameObject;

				//Manage the GameObject roundtrip issue : when SelectedRewiredSelectable is not the same as EventSystemSelectedGameObject
				if (selectedRewiredSelectableBinding.IsBound)
				{
					// To ensure the eventsystem does not take over control, as soon as it does this component applies a change detected in the eventsystem to the selectedRewiredSelectable
					// Only perform when the given component has the highest priority for selection of all registered selectables
					if (currentHighestEventSystemSelectionPriority == eventSystemSelectPriority)
					{
						// In controller mode the bound selectable is pushed back into the
						// EventSystem only if it is still registered here and performable.
						// Otherwise the binding is cleared, and the block below picks a new
						// selection in the same frame.
						if (eventSystemSelectedGo != selectedRewiredSelectableBinding.Data.Selectable.gameObject)
						{
							switch (PointerTypeManager.instance.LastPointerType)
							{
								case PointerTypeManager.PointerType.CONTROLLER:
								{
									var selected = selectedRewiredSelectableBinding.Data;
									if (registeredSelectables.Exists(x => x.selectable == selected) && selected.Performable)
									{
										selected.Selectable.Select();
									}
									else
									{
										selectedRewiredSelectableBinding.SetImmediate(null);
									}

									break;
								}
							}
						}
					}
				}

				// With no binding, the EventSystem's selection is adopted when it is a registered,
				// performable selectable, so keyboard navigation done by the EventSystem carries
				// over. Otherwise a selectable is optionally auto-selected. Setting navigated
				// keeps the current input from also moving the new selection.
				if (!selectedRewiredSelectableBinding.IsBound)
				{
					//TO ENABLE INPUT FROM KEYBOARD
					RewiredSelectable selectedGuiSelectable = null;
					if (eventSystemSelectedGo != null) 
						selectedGuiSelectable = registeredSelectables.FirstOrDefault(x => x.selectable.gameObject == eventSystemSelectedGo).selectable;
				
					if (selectedGuiSelectable != null && selectedGuiSelectable.Performable)
						selectedRewiredSelectableBinding.SetImmediate(selectedGuiSelectable);
					else
					{
						if (autoSearchSelectable)
						{
							FindFirstSelectable();
						}
					}

					navigated = true;
					return;
				}
			
				if (!selectedRewiredSelectableBinding.IsBound)
					return;
				if (navigationInput == Vector2.zero)
				{
					navigated = false;
					return;
				}
			
				if (unhandledInput)
				{
					// Normalizing makes the angle tests independent of stick strength: (1, 1)
					// becomes (0.707, 0.707).
					navigationInput = navigationInput.normalized;

					if (!navigated)
					{
						navigated = TryNavigate(navigationInput);
					}
				}
			}
			finally
			{
				navigationInput = Vector2.zero;
				digitalNavigationInput = false;
				unhandledInput = false;
			}
		}

		/// <summary>
		/// Canvases are updated first so ScreenPos reflects current layout. The chosen selectable
		/// is performable and has the highest non-negative AutoSelectPriority, with ties going to
		/// the largest screen y and then the smallest x. A negative priority excludes a selectable,
		/// and with no candidate the default entry passes null to Set.
		/// </summary>
		void FindFirstSelectable()
		{
			if (registeredSelectables.Count == 0)
				return;

			using (TordeRelProfiling.Profile("ForceUpdateCanvases"))
			{
				Canvas.ForceUpdateCanvases();
			}

			var firstSelectable = registeredSelectables
				.Where(x => x.selectable.Performable)
				.Where(x => x.selectable.AutoSelectPriority >= 0)
				.OrderByDescending(x => x.selectable.AutoSelectPriority)
				.ThenByDescending(x => x.ScreenPos.y)
				.ThenBy(x => x.ScreenPos.x)
				.FirstOrDefault();

			selectedRewiredSelectableBinding.Set(firstSelectable.selectable);
		}

		private enum Direction
		{
			Left, Up, Right, Down
		}
		
		/// <summary>
		/// On success the selection is rebound and true is returned. The event-system pass uses the
		/// dominant axis, and equal magnitudes go vertical, so (0.707, 0.707) means Up.
		/// </summary>
		bool TryNavigate(Vector2 navigationInput)
		{
			//Unity Event-System does not work very well - when it does so it only allows selections by buttons
			//each Push actuates the Element that is registered as 'Left', 'Top', 'Right' or 'Bottom' to the currently selected one (which is especially important for sliders!)
			if (eventSystemNavigation)
			{
				Direction direction = Direction.Left;
				if ((Mathf.Abs(navigationInput.x) > Mathf.Abs(navigationInput.y)))
				{
					direction = Mathf.Sign(navigationInput.x) < 0 ? Direction.Left : Direction.Right;
				}
				else
				{
					direction = Mathf.Sign(navigationInput.y) < 0 ? Direction.Down : Direction.Up;
				}
				
				var navigatedSelectable = TryNavigateEventSystem(direction);

				if (navigatedSelectable != null)
				{
					selectedRewiredSelectableBinding.SetImmediate(navigatedSelectable);
					return true;
				}
			}

			if (screenSpaceNavigation)
			{
				ScreenPosSelectable screenPosSelectable = default(ScreenPosSelectable);
				var selectedDistance = float.PositiveInfinity;
				var selectedNavigationInput = 0f;

				// A bound selectable that is not registered here (another navigator's, or unregistered)
				// gives no position to navigate from.
				var selected = registeredSelectables.FirstOrDefault(x => x.selectable == selectedRewiredSelectableBinding.Data);
				if (selected.selectable == null)
					return false;
				var selectedScreenPos = selected.ScreenPos;

				// Each further pass lowers the required alignment by 0.05, and the loop stops at
				// the first pass that finds a target.
				var loopCount = digitalNavigationInput? 4: 1;
				var ray = new Ray2D(selectedScreenPos, navigationInput);


				for (var l = 0; l < loopCount; l++)
				{
					for (var i = 0; i < registeredSelectables.Count; i++)
					{
						var screenPosSelectablesElement = registeredSelectables[i];
						if (screenPosSelectablesElement.selectable == selectedRewiredSelectableBinding.Data)
							continue;
				
						if (!screenPosSelectablesElement.selectable.Performable)
							continue;
				
						var screenPos = screenPosSelectablesElement.ScreenPos;
						// Where the ray crosses the candidate's rectangle, measures to that edge
						// instead of the candidate's own position, so a wide element the ray
						// passes through counts as near.
						if (ClosestIntersection(screenPosSelectablesElement.selectable.Selectable.GetComponent<RectTransform>(), screenPosSelectablesElement.navigator.Camera, ray, out var pointOnRectTransform))
						{
							screenPos = pointOnRectTransform;
						}
				
						var distance = Vector2.Distance(screenPos, selectedScreenPos) / Screen.width;
					
						// Cosine between the input and the direction to the candidate: 1 straight
						// ahead, 0 at a right angle.
						var currentNavigationInput = Vector2.Dot(navigationInput, (screenPos-selectedScreenPos).normalized);
						// Required cosine in screen widths: up to 0.2 widths it is 0.75 (about 41
						// degrees off-axis allowed), and from 0.5 widths on it is 0.95 (about 18
						// degrees). On the fourth digital pass both limits drop by 0.15.
						var newSelectedNavigationInput = Mathf.Lerp(0.75f, 0.95f, Mathf.InverseLerp(0.2f, 0.5f, distance));
						
						// Among candidates passing the angle test, the lowest distance * (1 -
						// threshold / 3) wins, and the first one always beats the initial
						// infinity. Example: 0.1 widths gives threshold 0.75 and score 0.075,
						// while 0.5 widths gives threshold 0.95 and score about 0.342.
						if (currentNavigationInput > (newSelectedNavigationInput - l * 0.05f))
						{
							//medium precision to enhance distance
							if((distance*(1.0f-(newSelectedNavigationInput/3.0f))) < (selectedDistance*(1.0f-(selectedNavigationInput/3.0f))))
							{
								selectedDistance = distance;
								selectedNavigationInput = newSelectedNavigationInput;
								screenPosSelectable = screenPosSelectablesElement;
							}
						}
					}

					if (screenPosSelectable.selectable != null)
						break;
				}

				if (screenPosSelectable.selectable == null)
				{
					return false;
				}
			
				selectedRewiredSelectableBinding.SetImmediate(screenPosSelectable.selectable);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Follows the Unity navigation chain in one direction and skips over controls that are
		/// unregistered, not RewiredSelectables, or cannot be performed. A chain that loops back on
		/// itself ends at the first control it meets again, with no result.
		/// </summary>
		RewiredSelectable TryNavigateEventSystem(Direction direction)
		{
			var current = selectedRewiredSelectableBinding.Data.Selectable;
			var visited = new HashSet<UnityEngine.UI.Selectable> { current };
			while (true)
			{
				switch (direction)
				{
					case Direction.Left:
						current = current.FindSelectableOnLeft();
						break;
					case Direction.Up:
						current = current.FindSelectableOnUp();
						break;
					case Direction.Right:
						current = current.FindSelectableOnRight();
						break;
					case Direction.Down:
						current = current.FindSelectableOnDown();
						break;
				}

				if (current == null || !visited.Add(current))
				{
					break;
				}
				
				var rewiredSelectable = current.GetComponent<RewiredSelectable>();
				if (rewiredSelectable != null && registeredSelectables.Exists(x => x.selectable == rewiredSelectable) && rewiredSelectable.Performable)
				{
					return rewiredSelectable;
				}
			}

			return null;
		}

		/// <summary>
		/// Shared corner buffer, overwritten by every ClosestIntersection call.
		/// </summary>
		Vector3[] corners = new Vector3[4];
		/// <summary>
		/// Projects the four world corners to screen space and tests each edge against the ray,
		/// stretched to a segment 1e6 pixels long. The index (i + 1) % 4 closes the last corner
		/// back to the first. For each edge hit, it takes the point on that edge nearest the ray
		/// origin and keeps the nearest such point overall.
		/// </summary>
		bool ClosestIntersection(RectTransform rectTransform, Camera camera, Ray2D ray, out Vector2 closestIntersectionPoint)
		{
			rectTransform.GetWorldCorners(corners);
			for (int i = 0; i < 4; i++)
			{
				corners[i] = RectTransformUtility.WorldToScreenPoint(camera, corners[i]);
			}

			Vector2 startPoint = ray.origin;

			//Infinite Distance
			Vector2 endPoint = ray.origin + ray.direction * 1e6f;
			
			var found = false;
			var foundDistance = 0.0f;
			closestIntersectionPoint = default;
			for (int i = 0; i < 4; i++)
			{
				var p0 = corners[i];
				var p1 = corners[(i + 1) % 4];

				if (Vector2Helper.FasterLineSegmentIntersection(startPoint, endPoint, p0, p1))
				{
					if (found)
					{
						var pointOnRectTransform = Vector2Helper.ClosestPointOnLineSegment(p0, p1, ray.origin);
						var dist = Vector2.Distance(pointOnRectTransform, ray.origin);
						if (dist < foundDistance)
						{
							closestIntersectionPoint = pointOnRectTransform;
							foundDistance = dist;
						}
					}
					else
					{
						closestIntersectionPoint = Vector2Helper.ClosestPointOnLineSegment(p0, p1, ray.origin);
						foundDistance = Vector2.Distance(closestIntersectionPoint, ray.origin);
						found = true;
					}
				}
			}

			return found;
		}
		#endregion

		#region Cheat Gui

		
		bool showSelectables;
		

		/// <summary>
		/// Toggles a list of one indented label per registered selectable, showing its GameObject
		/// name.
		/// </summary>
		[CheatGui.CheatGuiCustomContentAttribute]
		private CheatGui.Cursor OnCheatGUI(CheatGui.Cursor cursor, bool isRenderingPass)
		{
			var rect = cursor.Allocate(CheatGui.CheatGui.lineHeight);
			if (GUI.Button(rect, "Show/Hide registered Selectables"))
			{
				showSelectables = !showSelectables;
			}

			if (showSelectables)
			{
				for (int i = 0; i < registeredSelectables.Count; i++)
				{
					rect = cursor.Allocate(CheatGui.CheatGui.lineHeight);
					rect.x += 20f;
					rect.width -= 20;
					
					ScreenPosSelectable screenPosSelectablesElement = registeredSelectables[i];
					GUI.Label(rect, string.Format("{0}", screenPosSelectablesElement.selectable.gameObject.name));
				}
			}

			return (cursor);
		}
		#endregion
		
		/// <summary>
		/// ScreenPos is recomputed on every read through the navigator's Camera, so it follows
		/// elements that move or are laid out again.
		/// </summary>
		private struct ScreenPosSelectable
		{
			public RewiredSelectable selectable;
			public RewiredSelectablesNavigator_Generic navigator;

			public Vector2 ScreenPos => navigator.Camera.WorldToScreenPoint(selectable.position);

			public ScreenPosSelectable(RewiredSelectable selectable, RewiredSelectablesNavigator_Generic navigator)
			{
				this.selectable = selectable;
				this.navigator = navigator;
			}
		}
	}
}
