using System;
using System.Collections;
using System.Collections.Generic;
using ZALVETIA.Essentials.Coroutines.CustomCoroutines;
using ZALVETIA.Essentials.Dependency;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// Base of the game's behaviours. Awake registers the behaviour as a service; OnEnable hands it
    /// to the Initializer, which keeps it disabled while its AwakeEx coroutine runs and enables it
    /// when that is done; then OnEnableEx and OnServiceChanged run. Services found with GetService
    /// are listened to: their SetChanged makes this behaviour run OnServiceChanged once, later in
    /// the frame, through the DependencySynchronizer.
    /// </summary>
    public abstract class InitializationBehaviour : MonoBehaviour, IInitializingBehaviour, IDependencyObject, ICustomCoroutineBehaviour
    {
        /// <summary>
        /// Every behaviour that has run Awake and is not destroyed, in the order they woke up.
        /// </summary>
        private static readonly List<InitializationBehaviour> services = new List<InitializationBehaviour>();

        private readonly List<IDependencyObject> listenedServices = new List<IDependencyObject>();
        private readonly HashSet<object> changedServices = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private object queuedServiceChanged;
        private bool isEnabledEx;
        private int dependencyDepth;

        public YieldState State { get; private set; }

        public event Action<IYield> StateChanged;

        public event Action<IDependencyObject> Changed;

        public event Action<ICustomCoroutineBehaviour> OnDisabled;

        CoroutineEx IInitializingBehaviour.CoroutineAwakeEx { get; set; }

        bool IInitializingBehaviour.IsEnabled
        {
            get => enabled;
            set => enabled = value;
        }

        bool IInitializingBehaviour.IsEnabledInHierarchy => isEnabledEx;

        #region Unity messages

        protected virtual void Awake()
        {
            services.Add(this);
        }

        private void OnEnable()
        {
            Initializer.NotifyEnabled(this);
        }

        private void OnDisable()
        {
            Initializer.NotifyDisabled(this);
            OnDisabled?.Invoke(this);
        }

        private void OnDestroy()
        {
            services.Remove(this);
            foreach (var service in listenedServices)
                service.Changed -= OnListenedServiceChanged;
            listenedServices.Clear();
            OnDestroyEx();
        }

        #endregion

        #region Staged life cycle

        /// <summary>
        /// The behaviour's set-up; it stays disabled until this has run to its end.
        /// </summary>
        protected virtual IEnumerable AwakeEx()
        {
            return Enumerator.Enumerable_DoNothing;
        }

        protected virtual void OnEnableEx()
        {
        }

        protected virtual void OnDisableEx()
        {
        }

        protected virtual void OnDestroyEx()
        {
        }

        /// <summary>
        /// Runs after each OnEnableEx (every service counts as changed then) and after a listened
        /// service called SetChanged; HasChanged tells which services did.
        /// </summary>
        protected virtual void OnServiceChanged()
        {
        }

        IEnumerable IInitializingBehaviour.AwakeEx() => AwakeEx();

        void IInitializingBehaviour.OnEnableEx()
        {
            isEnabledEx = true;
            OnEnableEx();
            foreach (var service in listenedServices)
                changedServices.Add(service);
            RunServiceChanged();
        }

        void IInitializingBehaviour.OnDisableEx()
        {
            isEnabledEx = false;
            if (queuedServiceChanged != null)
            {
                DependencySynchronizer.Remove(queuedServiceChanged);
                queuedServiceChanged = null;
            }
            OnDisableEx();
        }

        void IInitializingBehaviour.SetState(YieldState state, bool sendStateYield)
        {
            State = state;
            if (sendStateYield)
                StateChanged?.Invoke(this);
        }

        void IInitializingBehaviour.SendStateYield()
        {
            StateChanged?.Invoke(this);
        }

        #endregion

        #region Change tracking

        public void SetChanged()
        {
            Changed?.Invoke(this);
        }

        /// <summary>
        /// Whether the given service is one that changed since the last OnServiceChanged.
        /// </summary>
        protected bool HasChanged(object service)
        {
            return service != null && changedServices.Contains(service);
        }

        private void Listen(object service)
        {
            if (!(service is IDependencyObject dependency) || listenedServices.Contains(dependency))
                return;
            listenedServices.Add(dependency);
            dependency.Changed += OnListenedServiceChanged;
            if (dependency is InitializationBehaviour behaviour)
                dependencyDepth = System.Math.Max(dependencyDepth, behaviour.dependencyDepth + 1);
        }

        private void OnListenedServiceChanged(IDependencyObject service)
        {
            changedServices.Add(service);
            if (isEnabledEx && queuedServiceChanged == null)
                queuedServiceChanged = DependencySynchronizer.Add(RunQueuedServiceChanged, 0, HierarchyDepth, dependencyDepth);
        }

        private void RunQueuedServiceChanged()
        {
            queuedServiceChanged = null;
            if (isEnabledEx && this != null)
                RunServiceChanged();
        }

        private void RunServiceChanged()
        {
            try
            {
                OnServiceChanged();
            }
            finally
            {
                changedServices.Clear();
            }
        }

        private int HierarchyDepth
        {
            get
            {
                var depth = 0;
                for (var t = transform.parent; t != null; t = t.parent)
                    depth++;
                return depth;
            }
        }

        #endregion

        #region Services

        /// <summary>
        /// Finds a service by type and optional game object name: the nearest one in the hierarchy
        /// (this object and its parents) first, then any other. The returned IEnumerable waits until
        /// that service is initialized; with listen its SetChanged reaches OnServiceChanged.
        /// </summary>
        protected IEnumerable GetService<T>(out T service, string name = null, bool includeInactive = false, bool waitForInitialization = true, bool listen = true)
        {
            service = FindService<T>(name, includeInactive, true);
            if (service == null)
                return ServiceMissing(typeof(T), name);
            if (listen)
                Listen(service);
            return waitForInitialization ? WaitForInitialization(service) : Enumerator.Enumerable_DoNothing;
        }

        /// <summary>
        /// As GetService, for an optional service: null and nothing to wait for when there is none.
        /// </summary>
        protected IEnumerable TryGetService<T>(out T service, string name = null, bool includeInactive = false)
        {
            service = FindService<T>(name, includeInactive, true);
            if (service == null)
                return Enumerator.Enumerable_DoNothing;
            Listen(service);
            return WaitForInitialization(service);
        }

        /// <summary>
        /// Waits until such a service exists and is initialized.
        /// </summary>
        protected IEnumerable WaitForService<T>(string name = null)
        {
            T service;
            while ((service = FindService<T>(name, false, true)) == null)
                yield return null;
            yield return WaitForInitialization(service);
        }

        /// <summary>
        /// Waits until such a service has woken up (run its Awake).
        /// </summary>
        protected IEnumerable WaitForServiceAlive<T>(string name = null)
        {
            while (FindService<T>(name, true, false) == null)
                yield return null;
        }

        protected IEnumerable WaitForServiceToAwake(IInitializingBehaviour service)
        {
            return WaitForInitialization(service);
        }

        protected IEnumerable WaitForServiceSync(SyncInitializationBehaviour service)
        {
            while (service.SyncState != SyncState.Synced)
                yield return null;
        }

        private T FindService<T>(string name, bool includeInactive, bool includeNotAwoken)
        {
            bool Matches(Component c) => c != this && c is T && (string.IsNullOrEmpty(name) || c.name == name)
                                         && (includeInactive || c.gameObject.activeInHierarchy);

            for (var t = transform; t != null; t = t.parent)
                foreach (var component in t.GetComponents<Component>())
                    if (Matches(component))
                        return (T)(object)component;
            foreach (var service in services)
                if (service != null && Matches(service))
                    return (T)(object)service;
            if (includeNotAwoken)
                foreach (var component in FindObjectsOfType<Component>(includeInactive))
                    if (Matches(component))
                        return (T)(object)component;
            return default;
        }

        private static IEnumerable WaitForInitialization(object service)
        {
            if (!(service is IInitializingBehaviour behaviour))
                yield break;
            while (!behaviour.IsFinished())
                yield return behaviour;
            if (behaviour.State == YieldState.Error)
                throw new InvalidOperationException($"The service {behaviour} failed to initialize.");
        }

        private IEnumerable ServiceMissing(Type type, string name)
        {
            throw new InvalidOperationException($"{GetType().Name} on {this.name.Quoted()} found no service {type.Name}" + (string.IsNullOrEmpty(name) ? "" : " named " + name.Quoted()));
            yield break;
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Runs the parts side by side, each as a CustomCoroutine, and waits for all of them; it fails when one of them failed.
        /// </summary>
        public static IEnumerable WaitAll(params IEnumerable[] parts)
        {
            var waitAll = new WaitAllYieldInstruction(parts.Length);
            foreach (var part in parts)
                waitAll.Add(CoroutineEx.Start(Initializer.Instance, part));
            yield return waitAll;
            if (waitAll.State == YieldState.Error)
                throw new InvalidOperationException("A part of WaitAll failed.");
        }

        public CoroutineEx StartCoroutine(IEnumerable routine)
        {
            return CoroutineEx.Start(this, routine);
        }

        public void StartCoroutine(IEnumerable routine, out CoroutineEx coroutine)
        {
            CoroutineEx.Start(this, routine, out coroutine);
        }

        #endregion
    }

    /// <summary>
    /// An InitializationBehaviour that works on another component of its game object.
    /// </summary>
    public abstract class InitializationBehaviour<T> : InitializationBehaviour
    {
        protected T source;

        protected override void Awake()
        {
            source = GetComponent<T>();
            base.Awake();
        }
    }
}
