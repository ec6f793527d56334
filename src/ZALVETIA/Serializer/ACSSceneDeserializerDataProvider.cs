/*
 * Loads a scene's raw bytes through a subclass-supplied async loader, then decodes them with the
 * protobuf model serializer. LoadSceneData decodes the full SceneData, and LoadSceneMetaData
 * decodes only the list of key/value metadata pairs. Both public methods await LoadRawSceneData
 * first and then pass the bytes to a static parser that logs and returns null on failure.
 * Subclasses provide PathMeta and the byte source, and may override the empty Initialize and
 * DeInitialize hooks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ProtoBuf;
using UnityEngine;
using ZALVETIA.GameSDK.Profiles;


namespace ZALVETIA.Serializer
{
	public abstract class ACSSceneDeserializerDataProvider : ScriptableObject
	{
		public abstract string PathMeta { get; }
		public const string sceneDataFileEnding = "bytes";
		/// <summary>
		/// Gates only the progress logs; error logs are written whatever its value.
		/// </summary>
		private static bool debugLog;

		/// <summary>
		/// If this returns null bytes, both public loaders end up returning null after logging.
		/// </summary>
		protected abstract Task<byte[]> LoadRawSceneData (string sceneName);

		public virtual void Initialize () { }
		public virtual void DeInitialize () { }

		public async Task<SceneData> LoadSceneData (string sceneName) {
			var bytes = await this.LoadRawSceneData (sceneName);
			(var sceneData, _) = ParseRawSceneData (bytes);
			return sceneData;
		}

		// Meta
		public async Task< List<KeyValuePair< string, string >>> LoadSceneMetaData (string sceneName) {
			// The whole raw file is loaded just to read metadata.
			var bytes = await LoadRawSceneData (sceneName);
			return ParseSceneMetaData (bytes);
		}

		private static List<KeyValuePair< string, string >> ParseSceneMetaData (byte[] bytes) {
			if (debugLog) {
				Debug.Log ("[SceneDataStorage] Parsing scene meta-data ...");
			}

			// Both parse paths return null when there are no bytes or decoding fails, logging
			// instead of throwing. Callers must check for null.
			if (bytes == null) {
				Debug.LogFormat ("[SceneDataStorage] Error parsing scene meta-data -> bytes null");
				return null;
			}

			if (debugLog) {
				Debug.Log ("[SceneDataStorage] Deserializing scene meta-data ...");
			}
			var metaStatus = ProtoBufModelsSerializer.DeserializeMetaData (bytes, out var metaData);
			// Any status other than Success counts as failure.
			if (metaStatus != ProtoBufModelsSerializer.DeSerializationStatus.Success) {
				Debug.LogError ("[SceneDataStorage] Deserializing scene meta-data failed!");
				return null;
			}

			if (debugLog) {
				Debug.Log ("[SceneDataStorage] Finished deserializing scene meta-data");
			}

			return metaData;
		}

		private static (SceneData, List<KeyValuePair< string, string >>) ParseRawSceneData (byte[] bytes) {
			if (debugLog) {
				Debug.Log ("[SceneDataStorage] Parsing scene Data ...");
			}

			if (bytes == null) {
				Debug.LogFormat ("[SceneDataStorage] Error parsing scene data -> bytes null");
				return (null, null);
			}

			if (debugLog) {
				Debug.Log ("[SceneDataStorage] Deserializing scene data ...");
			}

			// The full parse expects a SceneDataHeader-typed header before the SceneData payload.
			var scenarioStatus =
				ProtoBufModelsSerializer.Deserialize<SceneData> (new CSSerializerSerializer (), bytes, out var sceneData, out var metaData, null,
					typeof(SceneDataHeader));
			if (scenarioStatus != ProtoBufModelsSerializer.DeSerializationStatus.Success) {
				Debug.LogError ("[SceneDataStorage] Deserializing scene data failed!");
				return (null, null);
			}

			if (debugLog) {
				Debug.Log ("[SceneDataStorage] Finished deserializing scene data");
			}

			// Scene data and header metadata come from the same single decode call.
			return (sceneData, metaData);
		}
	}
}
