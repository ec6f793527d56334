using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// A generic class for quickly letting elements of the scene listen to certain services
    /// </summary>
    /// <typeparam name="T">CS.Essentials Service that is requested</typeparam>
    public abstract class Interactability<T> : Interactability
    {
        [SerializeField] private string SourceName;
        [Injected] protected T Source;

        protected override IEnumerable AwakeEx()
        {
            // Base setup and service lookup run side by side; Source is filled before AwakeEx
            // finishes.
            yield return WaitAll(base.AwakeEx(), GetService(out Source, SourceName));
        }
    }

    /// <summary>
    /// A generic class for quickly letting elements of the scene listen to certain services
    /// </summary>
    /// <typeparam name="T">CS.Essentials Service that is requested</typeparam>
    /// <typeparam name="T2">CS.Essentials Service that is requested</typeparam>
    public abstract class Interactability<T, T2> : Interactability
    {
        [SerializeField] private string SourceName;
        [Injected] protected T Source;
        [SerializeField] private string Source2Name;
        [Injected] protected T2 Source2;

        protected override IEnumerable AwakeEx()
        {
            // Both services are awaited together; an empty name field is passed as it is to
            // GetService.
            yield return WaitAll(base.AwakeEx(), GetService(out Source, SourceName), GetService(out Source2, Source2Name));
        }
    }
    
    /// <summary>
    /// A generic class for quickly letting elements of the scene listen to certain services
    /// </summary>
    /// <typeparam name="T">CS.Essentials Service that is requested</typeparam>
    /// <typeparam name="T2">CS.Essentials Service that is requested</typeparam>
    /// <typeparam name="T3">CS.Essentials Service that is requested</typeparam>
    public abstract class Interactability<T, T2, T3> : Interactability
    {
        [SerializeField] private string SourceName;
        [Injected] protected T Source;
        [SerializeField] private string Source2Name;
        [Injected] protected T2 Source2;
        [SerializeField] private string Source3Name;
        [Injected] protected T3 Source3;

        protected override IEnumerable AwakeEx()
        {
            // All three services are awaited together alongside the base setup.
            yield return WaitAll(base.AwakeEx(), GetService(out Source, SourceName), GetService(out Source2, Source2Name), GetService(out Source3, Source3Name));
        }
    }
    
    /// <summary>
    /// A generic class for quickly letting elements of the scene listen to certain services
    /// </summary>
    public abstract class Interactability : InitializationBehaviour
    {
        private InteractabilityHandler interactabilityHandler;
        [SerializeField] protected bool invert = false;

        /// <summary>
        /// isInteractable state
        /// </summary>
        /// <param name="interactable"></param>
        protected void SetInteractable(bool interactable)
        {
            // The handler is looked up lazily and added if missing, so a prefab needs no
            // InteractabilityHandler of its own.
            if (interactabilityHandler == null)
            {
                interactabilityHandler = GetComponent<InteractabilityHandler>();
                if (interactabilityHandler == null)
                {
                    interactabilityHandler = gameObject.AddComponent<InteractabilityHandler>();
                }
            }
            // XOR with invert flips the result: true with invert set yields false. Passing this
            // lets the handler keep one vote per source.
            interactabilityHandler.SetInteractable(this, interactable ^ invert);
        }
    }
}
