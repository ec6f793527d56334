using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads sceneName loadDelay seconds after each enable; 0.2 s gives Task.Delay(200).
/// </summary>
public class LoadSceneOnEnable : MonoBehaviour
{
	[SerializeField] private string sceneName = "";
	[SerializeField] private bool async = false;
	[SerializeField] private float loadDelay = 0.2f;

	async void OnEnable()
	{
		await Task.Delay(((int)(loadDelay * 1000f)));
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
