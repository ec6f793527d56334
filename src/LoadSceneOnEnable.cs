using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads sceneName loadDelay seconds after each enable; 0.2 s gives Task.Delay(200). Only the
/// latest enable loads, and only if the object is still enabled after the delay.
/// </summary>
public class LoadSceneOnEnable : MonoBehaviour
{
	[SerializeField] private string sceneName = "";
	[SerializeField] private bool async = false;
	[SerializeField] private float loadDelay = 0.2f;

	private int enables = 0;

	async void OnEnable()
	{
		int enable = ++enables;
		await Task.Delay((int)(loadDelay * 1000f));
		if (this == null || !isActiveAndEnabled || enable != enables)
			return;
		if (async)
		{
			SceneManager.LoadSceneAsync(sceneName);
		}
		else
		{
			SceneManager.LoadScene(sceneName);
		}
	}
}
