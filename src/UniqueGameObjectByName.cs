/*
 * Destroys its own GameObject on Awake if another one with the same name already carries this
 * component.
 */
using System.Linq;
using UnityEngine;

public class UniqueGameObjectByName : MonoBehaviour {
	void Awake() {
		if(FindObjectsOfType<UniqueGameObjectByName>().Any(s => s != this && s.gameObject.name == this.gameObject.name)) {
			DestroyImmediate(this.gameObject);
		}
	}
}
