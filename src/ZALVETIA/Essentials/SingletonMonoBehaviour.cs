using UnityEngine;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// A MonoBehaviour of which one instance is reachable through the static Instance from its
    /// Awake until it is destroyed.
    /// </summary>
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = this as T;
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }
    }
}
