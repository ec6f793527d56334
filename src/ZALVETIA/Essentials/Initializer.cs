/*
 * Controls the staged startup of IInitializingBehaviour objects, with all state held in static
 * fields. A behaviour enters through NotifyEnabled or StartInitialization. If no lock is held, its
 * AwakeEx coroutine starts at once on a lazily created, persistent Initializer host; otherwise the
 * behaviour is queued. Lock returns an UnlockOnDispose whose disposal calls Unlock, and when the
 * count drops to zero the queued behaviours start and queued GameObjects are activated.
 * FinishInitialize then marks each behaviour Done and enabled, or Error if its coroutine did not
 * end as Done.
 */
using System;
using System.Collections.Generic;
using ZALVETIA.Essentials.Coroutines.CustomCoroutines;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// Releases one lock taken by Initializer.Lock; the flag makes repeated Dispose calls on the
    /// same value unlock only once.
    /// </summary>
    public struct UnlockOnDispose : IDisposable
    {
        private bool _isDisposed;

        public void Dispose()
        {
            if (_isDisposed == false)
            {
                _isDisposed = true;
                Initializer.Unlock();
            }
        }
    }

    public class Initializer : MonoBehaviour
    {
        private static Initializer instance;
        public static Initializer Instance { get { return instance; } }

        private static bool hasInstance = false;
        /// <summary>
        /// Number of Lock calls not yet matched by Unlock; queuing happens only while it is above
        /// zero.
        /// </summary>
        private static int lockCount = 0;
        /// <summary>
        /// Spare lists that Unlock swaps in for the live queue and returns to afterwards, so each
        /// drain reuses lists instead of allocating.
        /// </summary>
        private static Stack<List<GameObject>> activateAfterUnlockBuffer = new Stack<List<GameObject>>(128);
        private static List<GameObject> activateAfterUnlock = new List<GameObject>(10);
        private static Stack<List<IInitializingBehaviour>> initializeAfterUnlockBuffer = new Stack<List<IInitializingBehaviour>>(128);
        /// <summary>
        /// Behaviours whose AwakeEx is postponed until the lock count returns to zero.
        /// </summary>
        private static List<IInitializingBehaviour> initializeAfterUnlock = new List<IInitializingBehaviour>(10);

        public static bool IsInitializing { get { return lockCount > 0; } }

        /// <summary>
        /// A behaviour in state None is marked Yielding and disabled, then started now or queued.
        /// For example, with one Lock held and forceStartWhenLock false, it is added to
        /// initializeAfterUnlock and started by the Unlock that brings the count to zero.
        /// </summary>
        public static void StartInitialization(IInitializingBehaviour initializingBehaviour, bool forceStartWhenLock = false)
        {
            if (initializingBehaviour == null) return;

            if (initializingBehaviour.State == YieldState.None)
            {
                // Set preemptive awake state (Enabled but not being initialized right now)
                initializingBehaviour.SetState(YieldState.Yielding);
                initializingBehaviour.IsEnabled = false;

                if (lockCount <= 0 || forceStartWhenLock == true)
                {
                    _Initialize(initializingBehaviour);
                }
                else
                {
                    initializeAfterUnlock.Add(initializingBehaviour);
                }
            }
            else if (initializingBehaviour.State == YieldState.Yielding)
            {
                // A behaviour still waiting for an unlock is pulled from the queue and started
                // now when there is no lock or the start is forced, so it is never started twice.
                if ((lockCount <= 0 || forceStartWhenLock == true) && initializeAfterUnlock.Contains(initializingBehaviour) == true)
                {
                    initializeAfterUnlock.Remove(initializingBehaviour);
                    _Initialize(initializingBehaviour);
                }
            }
        }

        /// <summary>
        /// Clears the static host only if it is this one, so the next NotifyEnabled builds a new
        /// host.
        /// </summary>
        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
                hasInstance = false;
            }
        }

        /// <summary>
        /// The first call creates the host GameObject, keeps it across scene loads and recurses to
        /// handle the behaviour. After that, a Done behaviour not enabled in the hierarchy gets
        /// OnEnableEx, a None behaviour starts initialization, and Yielding or other states are
        /// held disabled until FinishInitialize enables them.
        /// </summary>
        public static void NotifyEnabled(IInitializingBehaviour initializingBehaviour)
        {
            if (hasInstance == false)
            {
                var go = new GameObject(GameObjectHelper.GetInstanceName("Initializer"));
                instance = go.AddComponent<Initializer>();
                hasInstance = true;
                DontDestroyOnLoad(go);

                NotifyEnabled(initializingBehaviour);
            }
            else
            {
                switch (initializingBehaviour.State)
                {
                    case YieldState.Done:
                        {
                            if (initializingBehaviour.IsEnabledInHierarchy == false)
                            {
                                initializingBehaviour.OnEnableEx();
                            }
                        }
                        break;
                    case YieldState.None:
                        {
                            Initializer.StartInitialization(initializingBehaviour);
                        }
                        break;
                    case YieldState.Yielding:
                        {
                            initializingBehaviour.IsEnabled = false;
                        }
                        break;
                    default:
                        initializingBehaviour.IsEnabled = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Calls OnDisableEx only when the behaviour is currently enabled in the hierarchy, pairing
        /// it with the OnEnableEx call made in NotifyEnabled.
        /// </summary>
        public static void NotifyDisabled(IInitializingBehaviour initializingBehaviour)
        {
            if (initializingBehaviour.IsEnabledInHierarchy == true)
            {
                initializingBehaviour.OnDisableEx();
            }
        }

        /// <summary>
        /// Each call needs exactly one matching Unlock, for example by disposing the returned value
        /// in a using block.
        /// </summary>
        public static UnlockOnDispose Lock()
        {
            lockCount++;
            return new UnlockOnDispose();
        }

        public static void Unlock()
        {
            // An Unlock without a matching Lock resets the count to zero and throws, so the count
            // never stays negative.
            lockCount--;
            if (lockCount < 0)
            {
                lockCount = 0;
                throw new InvalidOperationException("Tried to unlock initialization, but it wasn't locked.");
            }

            if (lockCount == 0)
            {
                // Initialize buffer can be modified by _Initialize if there's no lock (awake never gets called for some or all scripts)
                var buffer_init = initializeAfterUnlock;
                // Swaps a spare list in as the live queue before the loop below, so entries added
                // while it runs land in the new list rather than the one being iterated.
                if (initializeAfterUnlockBuffer.Count > 0)
                {
                    initializeAfterUnlock = initializeAfterUnlockBuffer.Pop();
                }
                else
                {
                    initializeAfterUnlock = new List<IInitializingBehaviour>(10);
                }

                var buffer_act = activateAfterUnlock;
                if (activateAfterUnlockBuffer.Count > 0)
                {
                    activateAfterUnlock = activateAfterUnlockBuffer.Pop();
                }
                else
                {
                    activateAfterUnlock = new List<GameObject>(10);
                }

                // Queued behaviours are started before queued GameObjects are activated.
                for (int i = 0; i < buffer_init.Count; ++i)
                {
                    _Initialize(buffer_init[i]);
                }

                buffer_init.Clear();
                // The emptied list goes back to the pool for the next drain.
                initializeAfterUnlockBuffer.Push(buffer_init);

                for (int i = 0; i < buffer_act.Count; ++i)
                {
                    var go = buffer_act[i];
                    // Skips objects destroyed while they waited in the queue.
                    if (go != null)
                    {
                        go.SetActive(true);
                    }
                }

                buffer_act.Clear();
                activateAfterUnlockBuffer.Push(buffer_act);
            }
        }

        /// <summary>
        /// While locked, the object is queued and set active at unlock; otherwise it is activated
        /// now, and only if it is not already active.
        /// </summary>
        public static void ActivateOnUnlock(GameObject gameObject)
        {
            if (lockCount > 0)
            {
                activateAfterUnlock.Add(gameObject);
            }
            else
            {
                if (gameObject.activeSelf == false)
                {
                    gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// A cached delegate, so each _Initialize does not create a new delegate for WhenFinished.
        /// </summary>
        static readonly Action<CoroutineEx> delegate_FinishInitialize = FinishInitialize;

        /// <summary>
        /// Runs AwakeEx as a CoroutineEx hosted on the static instance, with the behaviour itself
        /// as the coroutine's Behaviour; FinishInitialize casts that value back.
        /// </summary>
        private static void _Initialize(IInitializingBehaviour initializingBehaviour)
        {
            // Set initializing flag
            initializingBehaviour.CoroutineAwakeEx = CoroutineEx.Start(
                behaviour: initializingBehaviour as MonoBehaviour,
                coroutine: initializingBehaviour.AwakeEx(),
                coroutineBehaviour: instance
              );
            initializingBehaviour.CoroutineAwakeEx.WhenFinished(delegate_FinishInitialize);
        }

        private static void FinishInitialize(CoroutineEx coroutine)
        {
            IInitializingBehaviour behaviour = (IInitializingBehaviour)coroutine.Behaviour;
            behaviour.CoroutineAwakeEx = null;

            // Done is set before IsEnabled and SendStateYield, so anything they trigger already
            // sees the behaviour as initialized.
            if (coroutine.State == YieldState.Done)
            {
                // Set initialized flag
                behaviour.SetState(YieldState.Done, false);
                behaviour.IsEnabled = true;

                behaviour.SendStateYield();
            }
            else
            {
                // Any ending other than Done leaves the behaviour in Error and disabled, because
                // IsEnabled was set to false when it was started.
                behaviour.SetState(YieldState.Error);
            }
        }
    }
}
