/*
 * Fades the screen out over fadeOutDuration, loads a scene, and returns to faded in once Unity
 * reports that scene as loaded. LoadSceneAsync moves the state forward frame by frame, and the
 * sceneLoaded handler ends the cycle. The State and FadeTime setters only set the dirty flag, and
 * LateUpdate turns that into at most one SetChanged per frame.
 */
using System;
using ZALVETIA.Essentials;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneFader : SingletonInitializationBehaviour<SceneFader>
{
	public enum FadeState
	{
		FadedIn,
		FadingOut,
		FadedOut
	}

	/// <summary>
	/// Raised with the target scene name once a load request is accepted and before the fade
	/// starts. It is not raised for requests dropped because a fade is running.
	/// </summary>
	public static event Action<string> WillChangeScene = null; 

	[SerializeField] private float fadeOutDuration = 0.2f;
	[SerializeField] private bool debugLog = false;
	

	private float _fadeTime = 0;
	private float FadeTime
	{
		get { return _fadeTime; }
		set
		{
			_fadeTime = value;
			dirty = true;
		}
	}
	
	/// <summary>
	/// Elapsed fade over duration, clamped: 0.1 s of 0.2 s gives 0.5. Without a duration the fade
	/// is 1 once faded out and 0 otherwise.
	/// </summary>
	public float FadeValueNormalized => fadeOutDuration > 0 ? Mathf.Clamp01(FadeTime / fadeOutDuration) : (State == FadeState.FadedOut ? 1 : 0);

	private FadeState _state = FadeState.FadedIn;
	public FadeState State
	{
		get { return _state; }
		set
		{
			_state = value;
			dirty = true;

			// Entering FadedIn resets the elapsed time, so FadeValueNormalized drops back to 0.
			if (_state == FadeState.FadedIn)
			{
				FadeTime = 0;
			}
		}
	}

	private string currentlyLoadedScene = "";
	private bool dirty = false;
	
	protected override System.Collections.IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(base.AwakeEx());

		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();
		SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
	}

	private void LateUpdate()
	{
		if (!dirty)
		{
			return;
		}

		// The flag is cleared before SetChanged, so a change made during that call sets it again
		// and is picked up the next frame.
		dirty = false;
		SetChanged();
	}

	private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
	{
		// Only the scene this fader requested ends the fade. Other loads leave the state
		// unchanged.
		if (arg0.name != currentlyLoadedScene)
		{
			return;
		}
		
		State = FadeState.FadedIn;

		if (debugLog)
		{
			Debug.Log("[SceneFader] Scene loaded " + StringHelper.Quoted(arg0.name));
		}
	}
	
	public async void LoadScene(string sceneToLoad, bool async)
	{
		if (debugLog)
		{
			Debug.Log(string.Format("[SceneFader] Load scene {0}, async: {1}", StringHelper.Quoted(sceneToLoad), async));
		}
		await LoadSceneAsync(sceneToLoad, async);
	}

	public async System.Threading.Tasks.Task LoadSceneAsync(string sceneToLoad, bool async)
	{
		// Calls made while fading or faded out return at once, so overlapping requests are dropped
		// until the sceneLoaded handler resets the state.
		if(State != FadeState.FadedIn)
		{
			return;
		}
		
		currentlyLoadedScene = sceneToLoad;
		
		WillChangeScene?.Invoke(sceneToLoad);

		// Fade Out
		if (fadeOutDuration > 0)
		{
			State = FadeState.FadingOut;
			FadeTime = 0;

			// The fade advances by one frame's deltaTime per yield. At 0.05 s per frame, a 0.2 s
			// fade takes four frames.
			while (FadeTime < fadeOutDuration)
			{
				await System.Threading.Tasks.Task.Yield();
				FadeTime += Time.deltaTime;
			}
		}

		State = FadeState.FadedOut;

		if (debugLog)
		{
			Debug.Log("[SceneFader] Actual LoadScene-Function call " + StringHelper.Quoted(sceneToLoad));
		}

		
		if (async)
		{
			var op = SceneManager.LoadSceneAsync(sceneToLoad);
			while (!op.isDone)
			{
				await System.Threading.Tasks.Task.Yield();
			}

			if (debugLog)
			{
				Debug.Log("[SceneFader] Async LoadScene-Function operation finished");
			}
		}
		else
		{
			SceneManager.LoadScene(sceneToLoad);
		}
	}
}
