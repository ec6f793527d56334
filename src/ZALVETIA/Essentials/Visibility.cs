using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials.Coroutines.CustomCoroutines;
using UnityEngine;
using UnityEngine.Serialization;

namespace ZALVETIA.Essentials
{
	/// <summary>
	/// A generic class for quickly letting behaviours listen to certain services
	/// </summary>
	/// <typeparam name="T">CS.Essentials Service that is requested</typeparam>
	public abstract class Visibility<T> : Visibility
	{
		[SerializeField] private string SourceName;
		[Injected] protected T Source;

		protected override IEnumerable AwakeEx()
		{
			yield return WaitAll(base.AwakeEx(), GetService(out Source, SourceName));
		}
	}

    /// <summary>
    /// A generic class for quickly letting behaviours listen to certain services
    /// </summary>
    /// <typeparam name="T">CS.Essentials Service that is requested</typeparam>
    /// <typeparam name="T2">CS.Essentials Service that is requested</typeparam>
    public abstract class Visibility<T, T2> : Visibility
    {
        [SerializeField] private string SourceName;
        [Injected] protected T Source;
        [SerializeField] private string Source2Name;
        [Injected] protected T2 Source2;

        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(), GetService(out Source, SourceName), GetService(out Source2, Source2Name));
        }
    }

    /// <summary>
    /// A generic class for quickly letting behaviours listen to certain services
    /// </summary>
    /// <typeparam name="T">CS.Essentials Service that is requested</typeparam>
    /// <typeparam name="T2">CS.Essentials Service that is requested</typeparam>
    /// <typeparam name="T3">CS.Essentials Service that is requested</typeparam>
    public abstract class Visibility<T, T2, T3> : Visibility
    {
        [SerializeField] private string SourceName;
        [Injected] protected T Source;
        [SerializeField] private string Source2Name;
        [Injected] protected T2 Source2;
        [SerializeField] private string Source3Name;
        [Injected] protected T3 Source3;

        protected override IEnumerable AwakeEx()
        {
            yield return WaitAll(base.AwakeEx(), GetService(out Source, SourceName), GetService(out Source2, Source2Name), GetService(out Source3, Source3Name));
        }
    }
	
    /// <inheritdoc />
    /// <summary>
    /// A generic class for quickly letting behaviours listen to certain services
    /// </summary>
    [DefaultExecutionOrder(-50)]
    public abstract class Visibility : InitializationBehaviour
	{
		[SerializeField, FormerlySerializedAs("becomeVisibleAnimation")] private AVisibilityAnimator emergeAnimation;
		[SerializeField, FormerlySerializedAs("becomeInvisibleAnimation")] private AVisibilityAnimator vanishAnimation;

		[SerializeField, Tooltip("Skips emerge-animation when triggered in same frame as OnEnableEx"), FormerlySerializedAs("skipInitialEmergeAnimation")] private bool skipFirstFrameEmergeAnimation;
		[SerializeField, Tooltip("Skips vanish-animation when triggered in same frame as OnEnableEx"), FormerlySerializedAs("skipInitialVanishAnimation")] private bool skipFirstFrameVanishAnimation;
		[SerializeField] protected bool invert;

		[SerializeField, FormerlySerializedAs("servicesToWaitBeforeBecomingVisible")] private List<SyncIniResetSruct> servicesToWaitForBeforeEmerging = new List<SyncIniResetSruct>();
		[SerializeField, FormerlySerializedAs("servicesToWaitBeforeBecomingInvisible")] private List<SyncIniResetSruct> servicesToWaitForBeforeVanishing = new List<SyncIniResetSruct>();

		[SerializeField] private bool childrenActiveByDefault;
		
		private Coroutines.CustomCoroutines.CoroutineEx visibilityCoroutine;
		
		/// <summary>
		/// is this component visible
		/// </summary>
		public bool? IsVisible { get; protected set; }
		
		/// <summary>
		/// Holds the frame of the last OnEnableEx; -1 matches no frame until the component is first
		/// enabled.
		/// </summary>
		private int skipAnimationsFrame = -1;

		/// <summary>
		/// Sets the children active according to childrenActiveByDefault if this component is enabled
		/// </summary>
		protected override void Awake()
		{
			// Forced, because IsVisible is still null and the unforced check would skip it.
			if (enabled)
				SetChildrenActive(childrenActiveByDefault, true);
				
			base.Awake();
		}

		/// <summary>
		/// Sets the <see cref="skipAnimationsFrame"/> to the current frame so one is able to detect and skip animations that'd run in the same frame.
		/// </summary>
		protected override void OnEnableEx()
		{
			base.OnEnableEx();
			skipAnimationsFrame = Time.frameCount;
		}

		/// <summary>
		/// Stops the should-be-running visibility-coroutine and resets the state.
		/// </summary>
		protected override void OnDisableEx()
		{
			StopVisibilityCoroutine();
			// Null means unknown, so the next SetVisible always applies, even with the same value.
			IsVisible = null;
			base.OnDisableEx();
		}

		/// <summary>
		/// Changes IsVisible to <paramref name="isVisible"/>
		/// </summary>
		/// <param name="isVisible">Should the Element become visible?</param>
		/// <param name="changedOnly">Should the set be skipped when it is the same state?</param>
		protected void SetVisible(bool? isVisible, bool changedOnly = true)
		{
			// Unity's overloaded null check catches a destroyed component that is still
			// referenced.
			if (this == null) return;
			// Value throws if null is passed, so callers must give a concrete state.
			isVisible = isVisible.Value ^ invert;
			if (!gameObject.activeInHierarchy)
			{
				//Set Children Active Immediately if object wouldn't be able to run a coroutine anyway.
				SetChildrenActive(isVisible.Value, true);
				return;
			}
			
			// changedOnly false reapplies an unchanged state, for example to replay its animation.
			if (isVisible != IsVisible || !changedOnly)
			{
				// Stopping first prevents an older emerge or vanish coroutine from overwriting the
				// new state.
				StopVisibilityCoroutine();
				IsVisible = isVisible;

				// With no animations and nothing to wait for, children switch at once without a
				// coroutine.
				if (emergeAnimation == null && vanishAnimation == null && servicesToWaitForBeforeEmerging.Count == 0 &&
				    servicesToWaitForBeforeVanishing.Count == 0)
				{
					SetChildrenActive(IsVisible.Value);
				}
				else
				{
					StartCoroutine(SetVisibleCo(IsVisible.Value), out visibilityCoroutine);
				}
				SetChanged();
			}
		}

		//Sets active and calls animation and/or waits for registered services that are needed before emerging/vanishing first.
		private IEnumerable SetVisibleCo(bool visible)
		{
			// Only a change made in the same frame as enabling skips the animation, so nothing
			// pops on first show.
			if (skipAnimationsFrame == Time.frameCount 
			    && ((visible && skipFirstFrameEmergeAnimation) ||(!visible && skipFirstFrameVanishAnimation)))
			{
				if (visible && skipFirstFrameEmergeAnimation) emergeAnimation?.Skip();
				if (!visible && skipFirstFrameVanishAnimation) vanishAnimation?.Skip();

				SetChildrenActive(visible, false);
				yield break;
			}
			
			if (!visible)
			{
				if (servicesToWaitForBeforeVanishing.Count != 0)
				{
					yield return YieldForSyncServicesToFinish(servicesToWaitForBeforeVanishing);
				}
				if (vanishAnimation != null)
				{
					// The animator may not have awakened yet, so its initialization is started on
					// demand.
					if (!vanishAnimation.IsInitialized()) Initializer.StartInitialization(vanishAnimation);
					yield return WaitForServiceToAwake(vanishAnimation);

					yield return Delayer(vanishAnimation.Delay);

					// A Sync animator is driven elsewhere, so here it is neither started nor
					// stopped.
					if (vanishAnimation.SyncState != SyncState.Sync)
					{
						if (emergeAnimation != null && emergeAnimation.IsInitialized())
						{
							emergeAnimation.StopAnimation();
						}
						
						// Children stay visible until the vanish animation ends, so the animation
						// can be seen.
						vanishAnimation.OnNextAnimationEnded += () => SetChildrenActive(false);
						vanishAnimation.StartAnimation();
					}
				}
				else
				{
					if (emergeAnimation != null && emergeAnimation.IsInitialized())
					{
						emergeAnimation.StopAnimation();
					}
					SetChildrenActive(false);
				}
			}
			else
			{
				// Children are hidden while waiting, so they don't show early and then jump into
				// the animation.
				if (servicesToWaitForBeforeEmerging.Count != 0 ||emergeAnimation!= null && emergeAnimation.Delay > 0f)
				{
					//Deactivate children until we would animate them in anyway
					SetChildrenActive(false, true);
				}
				
				if (servicesToWaitForBeforeEmerging.Count != 0)
				{
					yield return YieldForSyncServicesToFinish(servicesToWaitForBeforeEmerging);
				}

				if (emergeAnimation != null)
				{
					if (!emergeAnimation.IsInitialized()) Initializer.StartInitialization(emergeAnimation);
					yield return WaitForServiceToAwake(emergeAnimation);
					
					yield return Delayer(emergeAnimation.Delay);

					if (emergeAnimation.SyncState != SyncState.Sync)
					{
						if (vanishAnimation != null && vanishAnimation.IsInitialized())
						{
							vanishAnimation.StopAnimation();
						}
						
						// The animation starts before the children are activated, so they appear
						// in their starting animated state.
						emergeAnimation.StartAnimation();
						SetChildrenActive(true);
					}
				}
				else
				{
					if (vanishAnimation != null && vanishAnimation.IsInitialized())
					{
						vanishAnimation.StopAnimation();
					}
					SetChildrenActive(true);
				}
			}
		}

		//Waits for the given list of services to sync if necessary
		private IEnumerable YieldForSyncServicesToFinish(List<SyncIniResetSruct> toWait)
		{
			// The list is picked by the current IsVisible, not by toWait; resets hit the matching
			// list before waiting.
			if (!IsVisible.Value)
			{
				for (var j = 0; j < servicesToWaitForBeforeVanishing.Count; j++)
				{
					if (servicesToWaitForBeforeVanishing[j].behaviour.enabled
					    && servicesToWaitForBeforeVanishing[j].resetAndStart)
					{
						servicesToWaitForBeforeVanishing[j].behaviour
							.InterruptAndResetSyncronization();
					}
				}
			}
				
			if (IsVisible.Value)
			{
				for (var j = 0; j < servicesToWaitForBeforeEmerging.Count; j++)
				{
					if (servicesToWaitForBeforeEmerging[j].behaviour.enabled 
					    && servicesToWaitForBeforeEmerging[j].resetAndStart)
					{
						servicesToWaitForBeforeEmerging[j].behaviour.InterruptAndResetSyncronization();
					}
				}
			}

			for (var index = 0; index < toWait.Count; index++)
			{
				if (toWait[index].behaviour.enabled && toWait[index].resetAndStart)
				{
					// Only enabled entries with resetAndStart are started; every entry is still
					// waited on.
					toWait[index].behaviour.StartSyncronization(SyncMode.Auto, this);
				}

				//Just for safety we wait here even though SyncInitializationBehaviours should Sync at the latest at the end of the current frame.
				yield return WaitForServiceSync(toWait[index].behaviour);
			}
		}

		/// <summary>
		/// Timed isn't-running warning-safe waiter for animations.
		/// </summary>
		public IEnumerable Delayer(float delay)
		{
			yield return WaitForRealSeconds(delay);
		}

		public static IEnumerator WaitForRealSeconds(float time)
		{
			float start = Time.realtimeSinceStartup;
			// Uses unscaled real time, so delays still run when timeScale is 0.
			while (Time.realtimeSinceStartup < start + time)
			{
				yield return null;
			}
		}


		private void StopVisibilityCoroutine()
		{
			if (visibilityCoroutine == null) return;
			visibilityCoroutine.Stop();
			visibilityCoroutine = null;
		}

		/// <summary>
		/// Convenient function for directly sending new state to children
		/// </summary>
		/// <param name="isActive">Should the children be active?</param>
		/// <param name="force">Should the state be applied even though it differs from <see cref="IsVisible"/>?</param>
		private void SetChildrenActive(bool isActive, bool force = false)
		{
			// Without force, a late call for a state that has been replaced is ignored.
			if(!force && IsVisible != isActive) return;
			for (var i = 0; i < transform.childCount; i++)
			{
				var child = transform.GetChild(i);
				// The null check skips children destroyed while iterating.
				if(child != null) child.gameObject.SetActive(isActive);
			}
		}

		/// <summary>
		/// Simple struct for defining services that need to be synced with before the given one(s) can run their animations
		/// </summary>
		[System.Serializable]
		public struct SyncIniResetSruct
		{
			public SyncInitializationBehaviour behaviour;
			public bool resetAndStart;
		}
	}
}
