using UnityEngine;
using TMPro;

namespace ZALVETIA.Essentials
{
	/// <summary>
	/// Generic class that automatically injects a service of type <typeparamref name="T"/> and fetches the injected source of type TMPro.TextMeshProUGUI
	/// </summary>
	/// <typeparam name="T">Type of Service to inject</typeparam>
	public abstract class UIText<T> : UIText
	{
		[SerializeField] private string SourceName;
		[Injected] protected T Source;

		protected override System.Collections.IEnumerable AwakeEx()
		{
			// The service named by SourceName is injected while the base awake runs.
			yield return WaitAll(base.AwakeEx(), GetService(out Source, SourceName));
		}
	}

    /// <summary>
    /// Generic class that automatically injects a service of type <typeparamref name="T"/> and fetches the injected source of type TMPro.TextMeshProUGUI
    /// </summary>
    /// <typeparam name="T">Type of Service to inject</typeparam>
    /// <typeparam name="T2">Type of Service to inject</typeparam>
    public abstract class UIText<T, T2> : UIText
    {
        [SerializeField] private string SourceName;
        [Injected] protected T Source;
        [SerializeField] private string Source2Name;
        [Injected] protected T2 Source2;

        protected override System.Collections.IEnumerable AwakeEx()
        {
            // Both services are fetched at the same time as the base setup.
            yield return WaitAll(base.AwakeEx(), GetService(out Source, SourceName), GetService(out Source2, Source2Name));
        }
    }

    /// <summary>
    /// Generic class that automatically injects a service of type <typeparamref name="T"/> and fetches the injected source of type TMPro.TextMeshProUGUI
    /// </summary>
    /// <typeparam name="T">Type of Service to inject</typeparam>
    /// <typeparam name="T2">Type of Service to inject</typeparam>
    /// <typeparam name="T3">Type of Service to inject</typeparam>
    public abstract class UIText<T, T2, T3> : UIText
    {
        [SerializeField] private string SourceName;
        [Injected] protected T Source;
        [SerializeField] private string Source2Name;
        [Injected] protected T2 Source2;
        [SerializeField] private string Source3Name;
        [Injected] protected T3 Source3;

        protected override System.Collections.IEnumerable AwakeEx()
        {
            // All three lookups run at the same time as the base setup.
            yield return WaitAll(base.AwakeEx(), GetService(out Source, SourceName), GetService(out Source2, Source2Name), GetService(out Source3, Source3Name));
        }
    }
}
