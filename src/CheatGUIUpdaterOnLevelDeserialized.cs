/*
 * Each time it is enabled, has the cheat GUI rescan for cheatable components, either now or once
 * the scene is deserialized.
 */
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;
using UnityEngine;


public class CheatGUIUpdaterOnLevelDeserialized : MonoBehaviour
{
	void OnEnable () {
		SceneDeserializer.CallOnSceneDeserialized(SingletonMonoBehaviour<CheatGui>.Instance.FindCheatableComponents);
	}
}
