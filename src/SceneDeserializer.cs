using System;
using ZALVETIA.Essentials;
using ZALVETIA.Serializer;
using UnityEngine;


public class SceneDeserializer : InitializationBehaviour
{
	[SerializeField] private CSSceneLoader _sceneLoader;

	public CSSceneLoader SceneLoader => _sceneLoader;

	public static bool IsDuringDeserialization { get; private set; }
	public static bool DeSerialized { get; private set; }
	/// <summary>
	/// Static, so listeners are shared across instances and survive between loads until they are
	/// invoked.
	/// </summary>
	private static event Action SceneDeserialized;

	protected override void OnDestroyEx() {
		base.OnDestroyEx();
		// Destroying the deserializer drops all cached references, so ids cannot be resolved after
		// teardown.
		CSSceneReferences.ClearCache();
	}

	public void LoadScene (string sceneName, Action onError=null)
	{
		// Only one load at a time; a second request while one is in progress is logged and
		// ignored.
		if (IsDuringDeserialization)
		{
			Debug.LogError( "[SceneDeserializer] Already deserializing scene", this );
			return;
		}

		IsDuringDeserialization = true;
		// The level loaded before is no longer the deserialized one: listeners added during this
		// load wait for it.
		DeSerialized = false;
		// The flag is set before the async load starts and is reset by the done callback, the
		// error callback or OnDisableEx.
		_sceneLoader.LoadScene (sceneName, () => SceneDeserializionDone (sceneName), () => {
			IsDuringDeserialization = false;
			onError?.Invoke ();
		});
	}

	protected override void OnDisableEx() {
		base.OnDisableEx();
		// Disabling resets both flags, so later listeners wait for the next load instead of
		// running immediately.
		DeSerialized = false;
		IsDuringDeserialization = false;
	}

	public static void CallOnSceneDeserialized (Action sceneDeserialized) {
		// Removing the handler first stops the same delegate from being queued twice.
		SceneDeserialized -= sceneDeserialized;

		if (DeSerialized) {
			sceneDeserialized?.Invoke();
		}
		else {
			SceneDeserialized += sceneDeserialized;
		}
	}

	void SceneDeserializionDone( string sceneName )
	{
		Debug.Log("[SceneDeserializer] Scene " + sceneName + " loaded.");

		DeSerialized = true;
		IsDuringDeserialization = false;

		// Each listener runs in its own try/catch, so one failure does not stop the rest.
		ExecuteAll<Action>(SceneDeserialized, (action => action ()));
		// The event is cleared after firing, so every listener runs at most once per load.
		SceneDeserialized = null;
	}

	public static void ExecuteAll<T> (Delegate multi, Action<T> invoker) where T: Delegate
	{
		if (multi == null)
			return;

		foreach (var action in multi.GetInvocationList ())
		{
			try {
				// The cast to T throws if a delegate in the list is not a T; the catch below logs
				// that like any other exception.
				invoker((T) action);
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
		}
	}
}
