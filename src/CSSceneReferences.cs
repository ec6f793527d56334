/*
 * Process-wide, thread-safe map from reference id to a reference. Caching an id again overwrites
 * the earlier entry, resolving an unknown id returns null, and SceneDeserializer empties it when
 * destroyed.
 */
using System.Collections.Concurrent;
using ZALVETIA.Serializer;
using ProtoBuf;


public static class CSSceneReferences
{
	private static ConcurrentDictionary<int, ISerializableReference> serializedReferences = new ConcurrentDictionary<int, ISerializableReference>();

	public static void CacheReference(int refId, ISerializableReference reference) {
		CSSceneReferences.serializedReferences[refId] = reference;
	}

	public static ISerializableReference ResolveReference(int refId) {
		CSSceneReferences.serializedReferences.TryGetValue (refId, out var reference);
		return reference;
	}

	public static void ClearCache() {
		CSSceneReferences.serializedReferences.Clear ();
	}
}
