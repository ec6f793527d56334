using System;
using System.Collections;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZALVETIA.Essentials.Coroutines.CustomCoroutines
{
    //for this to work the MonoBehaviour it was started on needs to be enabled. This is necessary because
    //we always want the coroutine to be able to continue. Once we start an unity coroutine nothing will
    //execute a potential following recurse anymore because that behaviour is disabled and this method depends on it.
    //we therefore need our own "fake" unity coroutine with a wrapper. This is often not necessary but some unityevents
    //like awake will not run if not enabled.
    /// <summary>
    /// If a CoroutineEx yields a unity coroutine it is upon the user
    /// to make sure that no other CoroutineEx was yield on the same 
    /// unity coroutine.
    /// 
    /// The following code would lead to undefined behaviour:
    /// <code>
    /// IEnumerator a()
    /// {
    ///     IEnumerator test = b();
    ///     yield return test;
    ///     yield return new WaitForSeconds(2);
    ///     yield return test;
    /// }
    /// </code>
    /// This behaviour will however not be checked to give better performance.
    /// </summary>
    public class CoroutineEx : IYield
    {
        public delegate void CustomCoroutine(MonoBehaviour mono);

        public event Action<IYield> StateChanged;

        //the monobehaviour that started this coroutine
        private MonoBehaviour _coroutineMonoBehaviour;
        private GameObject _coroutineGameObject;

        public YieldState State { get; private set; }

        public Exception Exception { get; protected set; }

        public MonoBehaviour Behaviour { get; private set; }

        private bool IsActive
        {
            get
            {
                return !this.IsFinished() && _coroutineMonoBehaviour != null && _coroutineMonoBehaviour.enabled && _coroutineGameObject.activeInHierarchy;
            }
        }

        #region Constructors

        private IEnumerator enumerator;

        /// <summary>
        /// Starts a new instance of a CoroutineEx on an gameObject of the specified behaviour.
        /// </summary>
        /// <param name="coroutineMonoBehaviour">If no value is specified <paramref name="monoBehaviour"/>
        /// will be used as a container. Specifying this can be helpful if you want to have one container MonoBehaviour
        /// with more than one otherBehaviours (MonoBehaviours) using this coroutine. For example if you want to have
        /// a MonoBehaviour that is only responsible for starting coroutines on several MonoBehaviours e.g. a SkillManager
        /// where monobehaviours would use a function call to start their skills as coroutines. This behaviour should not(!)
        /// be able to interrupt this coroutine!
        /// </param>
        public CoroutineEx(MonoBehaviour monoBehaviour, IEnumerator enumerator, MonoBehaviour coroutineMonoBehaviour = null)
        {
            // The cast to object skips Unity's overloaded null check, so a truly null reference is
            // told apart from a destroyed component.
            if ((object)monoBehaviour == null)
            {
                throw new ArgumentNullException("behaviour");
            }
            // Unity's overloaded equality reports a destroyed component as null, so this catches
            // one that exists only as a managed shell.
            if (monoBehaviour == null) //Unity proxy null, check!
            {
                throw new ArgumentException("behaviour is already destroyed!", "behaviour");
            }
            State = YieldState.Yielding;
            Behaviour = monoBehaviour;
            // The enumerator is flattened so nested IEnumerator and IEnumerable values run inline
            // and only leaf values reach this class.
            this.enumerator = Enumerator.Recursive(enumerator);
            _coroutineMonoBehaviour = coroutineMonoBehaviour ?? monoBehaviour;
            // Subscribing here lets a disable of the container stop the coroutine at once; Stop
            // and Error unsubscribe again.
            if (_coroutineMonoBehaviour is ICustomCoroutineBehaviour)
                (_coroutineMonoBehaviour as ICustomCoroutineBehaviour).OnDisabled += callbackOnDisable;
            _coroutineGameObject = _coroutineMonoBehaviour.gameObject;
        }

        #endregion Constructors

        /// <summary>
        /// Advances to the next value that is still pending and hands it to whichever waiter fits:
        /// a Unity coroutine for yield instructions and null, or a StateChanged subscription for an
        /// IYield.
        /// </summary>
        private void RecurseIntoCoroutines(bool performEnumeratorInitializationStep)
        {
            StepToNextUnfinishedElement(performEnumeratorInitializationStep);

            // The step above may have finished, failed or seen the container go inactive; Stop
            // does nothing unless the state is still Yielding.
            if (!IsActive)
            {
                Stop();
                return;
            }

            if (IsUnityYieldInstruction(enumerator.Current))
            {
                // The Unity coroutine runs on the container, so it ends when that behaviour is
                // disabled or destroyed; IsActive is checked again on each resume.
                _coroutineMonoBehaviour.StartCoroutine(UnityCoroutineHandler());
            }
            else if (enumerator.Current is IYield)
            {
                var currentYield = ((IYield)enumerator.Current);
                currentYield.StateChanged += OnYieldStateChanged;
            }
            else
            {
                // Any value that is neither a Unity yield instruction, null, WWW nor IYield puts
                // the coroutine into the Error state.
                Error(new InvalidOperationException("A CustomCoroutine returned unexpectedly " + enumerator.Current.Quoted() + ". This is not supported!"));
                return;
            }
        }

        /// <summary>
        /// Loops past IYield values that are already finished (Done or Error), so waiting on a
        /// finished yield costs no frame. Exceptions thrown by the user enumerator become the Error state rather than
        /// escaping to the caller.
        /// </summary>
        private void StepToNextUnfinishedElement(bool performEnumeratorInitializationStep)
        {
            try
            {
                // The flag forces one MoveNext when no current value exists yet, either at start
                // or after a Unity yield instruction has been consumed.
                while (performEnumeratorInitializationStep == true || IsDoneIYield(enumerator.Current))
                {
                    performEnumeratorInitializationStep = false;
                    if (this.IsFinished() || !IsActive)
                    {
                        Stop();
                        return;
                    }

                    if (!enumerator.MoveNext())
                    {
                        Stop();
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Error(e);
            }
        }

        /// <summary>
        /// Serves a run of Unity yield instructions from one Unity coroutine. When an IYield comes
        /// up it hands control back to event-driven stepping and ends itself, so two drivers never
        /// step the enumerator at once.
        /// </summary>
        IEnumerator UnityCoroutineHandler()
        {
            var performEnumeratorInitializationStep = false;
            while (true)
            {
                StepToNextUnfinishedElement(performEnumeratorInitializationStep);
                if (!IsActive)
                {
                    Stop();
                    yield break;
                }

                if (IsUnityYieldInstruction(enumerator.Current))
                {
                    yield return enumerator.Current;
                }
                else if (enumerator.Current is IYield)
                {
                    RecurseIntoCoroutines(false);
                    yield break;
                }
                else
                {
                    Error(new InvalidOperationException("A CustomCoroutine returned unexpectedly " + enumerator.Current.Quoted() + ". This is not supported!"));
                    yield break;
                }
                // The instruction just yielded has completed by the time execution resumes, so the
                // next pass must call MoveNext.
                performEnumeratorInitializationStep = true;
            }
        }

        private void OnYieldStateChanged(IYield x)
        {
            if (!IsActive)
            {
                // The handler is removed before Stop so the awaited yield no longer calls back
                // into this coroutine.
                x.StateChanged -= OnYieldStateChanged; //make two lines to preserve stateChanged event, sloppy code but it should not matter here
                Stop();
                return;
            }

            // Intermediate state changes are ignored; the coroutine resumes only when the awaited
            // yield reaches Done or Error.
            if(x.IsFinished())
            {
                x.StateChanged -= OnYieldStateChanged;
                RecurseIntoCoroutines(false);
            }
        }

        /// <summary>
        /// Stop only changes a coroutine that is still Yielding, so repeated calls do nothing. The
        /// event is cleared before it is raised, so each listener hears about the end at most once.
        /// </summary>
        public void Stop()
        {
            if (State == YieldState.Yielding)
            {
                this.State = YieldState.Done;
                if (_coroutineMonoBehaviour is ICustomCoroutineBehaviour)
                    (_coroutineMonoBehaviour as ICustomCoroutineBehaviour).OnDisabled -= callbackOnDisable;
                var eStateChanged = this.StateChanged;
                this.StateChanged = null;
                if (eStateChanged != null)
                    eStateChanged(this);
            }
        }

        /// <summary>
        /// The exception is always logged, but Exception and State are only set when the coroutine
        /// is still Yielding, so the first error wins.
        /// </summary>
        void Error(Exception e)
        {
            UnityEngine.Debug.LogException(e, this.Behaviour);
            if (this.State == YieldState.Yielding)
            {
                this.Exception = e;
                this.State = YieldState.Error;
                if (_coroutineMonoBehaviour is ICustomCoroutineBehaviour)
                    (_coroutineMonoBehaviour as ICustomCoroutineBehaviour).OnDisabled -= callbackOnDisable;
                var eStateChanged = this.StateChanged;
                this.StateChanged = null;
                if (eStateChanged != null)
                    eStateChanged(this);
            }
        }

        private void YieldFinished()
        {
            RecurseIntoCoroutines(false);
        }

        /// <summary>
        /// This should also terminate the whole recurse chain.
        /// </summary>
        private void callbackOnDisable(ICustomCoroutineBehaviour b)
        {
            Stop();
        }

        private static bool IsDoneIYield(object obj)
        {
            IYield y = obj as IYield;
            // An IYield that ended in Error is finished too and is stepped past, as one that is Done.
            return y != null && y.IsFinished();
        }

        private static bool IsUnityYieldInstruction(object obj)
        {
            // A null value means "wait one frame" in Unity, so it is routed to the Unity coroutine
            // path as well.
            return obj == null || obj is UnityEngine.YieldInstruction || obj is UnityEngine.WWW;
        }

        /// <summary>
        /// The first step runs synchronously, so code up to the first pending yield executes inside
        /// Start.
        /// </summary>
        public static void Start(MonoBehaviour behaviour, IEnumerable coroutine, out CoroutineEx co, MonoBehaviour coroutineBehaviour = null)
        {
            co = new CoroutineEx(behaviour, coroutine.GetEnumerator(), coroutineBehaviour);
            co.RecurseIntoCoroutines(true);
        }

        public static CoroutineEx Start(MonoBehaviour behaviour, IEnumerable coroutine, MonoBehaviour coroutineBehaviour = null)
        {
            CoroutineEx co;
            Start(behaviour, coroutine, out co, coroutineBehaviour);
            return co;
        }

        public static CoroutineEx Start(MonoBehaviour behaviour, IEnumerator coroutine, MonoBehaviour coroutineBehaviour = null)
        {
            var co = new CoroutineEx(behaviour, coroutine, coroutineBehaviour);
            co.RecurseIntoCoroutines(true);
            return co;
        }
    }
}
