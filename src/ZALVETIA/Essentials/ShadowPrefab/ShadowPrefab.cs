/*
 * When enabled, instantiates the prefab under this object's parent with the prefab's local
 * transform, gives the copy this object's name, and then destroys this placeholder object.
 */
using System.Collections;
using UnityEngine;

namespace ZALVETIA.Essentials.ShadowPrefab
{
public class ShadowPrefab : InitializationBehaviour
{
	public GameObject prefab;
	private GameObject prefabInstance;

	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();
		prefabInstance = null;
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();
		CreateInstance();
		GameObject.Destroy(gameObject);
	}

	public GameObject CreateInstance()
	{
		prefabInstance = Object.Instantiate(prefab, transform.parent, false);
		prefabInstance.name = name;
		return prefabInstance;
	}
}
}
