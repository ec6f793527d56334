/*
 * Asset that loads prefabs by name asynchronously; Initialize and DeInitialize are optional hooks
 * that do nothing by default.
 */
using System.Threading.Tasks;
using UnityEngine;


namespace ZALVETIA.Serializer
{
	public abstract class ACSSceneDeserializerPrefabsProvider : ScriptableObject
	{
		public abstract Task<GameObject> LoadPrefab( string prefabName );

		public virtual void Initialize () { }
		public virtual void DeInitialize () { }
	}
}
