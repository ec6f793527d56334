/*
 * Keeps a static reference to the most recently awakened instance of a derived
 * InitializationBehaviour. Awake sets instance before base.Awake runs, and warns when it replaces
 * another live instance. OnDestroyEx clears the reference only if it still points to this object,
 * so destroying a replaced instance leaves the newer one reachable.
 */
using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// An InitializationBehaviour of which one instance is reachable through the static instance
    /// from its Awake until it is destroyed.
    /// </summary>
    public abstract class SingletonInitializationBehaviour<T> : InitializationBehaviour where T : InitializationBehaviour
    {
        public static T instance;

        public static bool DoesSingletonInstanceExist(bool logIfMissing = true)
        {
            if (instance != null)
                return true;
            if (logIfMissing)
                Debug.LogError($"There is no instance of {typeof(T).Name}.");
            return false;
        }

        protected override void Awake()
        {
            if (instance != null && instance != this)
                Debug.LogWarning($"Another instance of {typeof(T).Name} woke up on {name.Quoted()}; it replaces the one on {instance.name.Quoted()}.", this);
            // Becomes null if this object is not a T.
            instance = this as T;
            base.Awake();
        }

        protected override void OnDestroyEx()
        {
            if (instance == this)
                instance = null;
            base.OnDestroyEx();
        }
    }
}
