/*
 * A button that asks its SceneFader source to load the configured scene.
 */
using ZALVETIA.Essentials;

public class SceneFader_LoadSceneButton : CSButton<SceneFader>
{
	[UnityEngine.SerializeField] private string sceneName = "";
	[UnityEngine.SerializeField] private bool async = false;

	protected override void OnClicked()
	{
		Source.LoadScene(sceneName, async);
	}
}
