using System.Collections;
using System.Threading.Tasks;
using ZALVETIA.Essentials.CheatGui;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// An Inheritable SingletonSystem that implements ISingletonSystem
    /// </summary>
    /// <typeparam name="T">Inherited Type</typeparam>
    public abstract class SingletonSystem<T> : SingletonInitializationBehaviour<T>, ISingletonSystem
        where T : InitializationBehaviour
    {
        [SerializeField] private bool debugLog = false;
        [SerializeField] private bool initializeOnAwake = true;

        [CheatGuiDisplayable(false, true)]
        private SystemState _state = SystemState.NotInitialized;

        /// <summary>
        /// is debug-logging enabled?
        /// </summary>
        public static bool DebugLog => DoesSingletonInstanceExist(false) && instance is SingletonSystem<T> singleton && singleton.debugLog;
        /// <summary>
        /// is this system in a state where it could be initialized, but isn't
        /// </summary>
        public bool InitializationPending => State == SystemState.NotInitialized || State == SystemState.Initializing;

        /// <inheritdoc />
        public SystemState State
        {
            get => _state;
            protected set
            {
                // Skipping equal values keeps SetChanged from notifying listeners when nothing
                // changed.
                if (_state == value) return;
                _state = value;
                SetChanged();
            }
        }

        /// <summary>
        /// adds itself to the <see cref="SingletonSystemRegistry"/>
        /// if <see cref="initializeOnAwake"/> is enabled it will self-initialize
        /// </summary>
        protected override IEnumerable AwakeEx()
        {
            // The base setup has to finish before registering, so the registry never holds a
            // half-awake system.
            yield return base.AwakeEx();
            if(DebugLog)Debug.Log($"[{nameof(SingletonSystem<T>)}<{GetType().Name}>] Adding to {nameof(SingletonSystemRegistry)}.");
            // AddDistinct keeps the registry free of duplicates if AwakeEx runs again for the same
            // instance.
            SingletonSystemRegistry.SingletonSystems.AddDistinct(this);
            
            if (initializeOnAwake)
            {
                // Passes false so overrides can tell a self-start on awake from a call through the
                // public Initialize().
                Initialize(false);
            }
        }

        /// <inheritdoc />
        protected override void OnDestroyEx()
        {
            base.OnDestroyEx();
            Destroy();
        }

        /// <summary>
        /// async deinitialization
        /// </summary>
        private async void Destroy()
        {
            // Only an initialized system is deinitialized; a system still initializing is waited
            // out by the loop below instead.
            if (State == SystemState.Initialized)
            {
                if(DebugLog)Debug.Log($"[{nameof(SingletonSystem<T>)}<{GetType().Name}>] Deinitialize().");
                DeInitialize();
            }
            // An override may finish deinitializing over later frames, so removal from the
            // registry waits until the state settles at NotInitialized or Disabled, or at a state
            // that never initialized and has nothing to deinitialize.
            while (State != SystemState.NotInitialized && State != SystemState.Disabled
                   && State != SystemState.UnInitializable && State != SystemState.Unavailable && State != SystemState.FatalError)
            {
                // Task.Yield resumes on the Unity synchronization context, so the state is polled
                // about once per frame on the main thread.
                await Task.Yield();
            }
            SingletonSystemRegistry.SingletonSystems.Remove(this);
            Debug.Log($"[{nameof(SingletonSystem<T>)}<{GetType().Name}>] Deinitialized and removed from {nameof(SingletonSystemRegistry)}. Remaining Systems: {SingletonSystemRegistry.SingletonSystems.Count}");
        }

        /// <summary>
        /// Method for interface
        /// actual code-logic is in <see cref="Initialize(bool)"/>
        /// </summary>
        public void Initialize() => Initialize(true);

        /// <summary>
        /// Initialization-Method that can be overriden to setup this SingletonSystem
        /// </summary>
        /// <param name="userAction">Was the initialization a user-driven action?</param>
        protected virtual void Initialize(bool userAction) => State = SystemState.Initialized;
        
        /// <summary>
        /// Deinitialization-Method that can be overriden to deinitialize this SingletonSystem
        /// </summary>
        public virtual void DeInitialize() => State = SystemState.NotInitialized;
    }
}
