/*
 * Stores a model as a Fixed32 length-prefixed ProtoBufHeader followed by the model data, and reads
 * that layout back. With compressAndSecure, the length-prefixed model is compressed with CLZF2,
 * and the header records the compressed byte count and its Adler32 checksum. Deserialize treats a
 * count above 0 as meaning compressed data. Every method reports its outcome through
 * DeSerializationStatus instead of throwing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Math;
using UnityEngine;
using ProtoBuf;
using ProtoBuf.Meta;

namespace ZALVETIA.GameSDK.Profiles
{
public static class ProtoBufModelsSerializer
{
	public enum DeSerializationStatus
	{
		Exception,
		StreamNotAvailable,
		FileCorrupt,
		ChecksumMismatch,
		Success
	}
	
	public static DeSerializationStatus Serialize<T>(TypeModel serializer, T data, List<KeyValuePair<string, string>> metaData, bool compressAndSecure, out byte[] bytes)
	{
		bytes = null;

		if (data == null)
		{
			Debug.LogError("Can not save NULL profile to memory");
			return DeSerializationStatus.Exception;
		}

		try
		{
			// The header is built from T's ProtoBufHeaderAttribute, if present. Deserialize later
			// compares that attribute's Version with the version stored in the file.
			ProtoBufHeaderAttribute attribute = typeof(T).GetCustomAttributes(typeof(ProtoBufHeaderAttribute), true).FirstOrDefault() as ProtoBufHeaderAttribute;

			using (var memoryStream = new MemoryStream())
			{
				var protoBufHeader = new ProtoBufHeader(attribute);
				protoBufHeader.metaData = metaData ?? new List<KeyValuePair<string, string>>();

				MemoryStream serializedDataStream = null;
				
				if (compressAndSecure)
				{
					serializedDataStream = new MemoryStream();
					
					// The length prefix is written before compressing, so after decompression the
					// same DeserializeWithLengthPrefix call reads the model in both layouts.
					serializer.SerializeWithLengthPrefix(serializedDataStream, data, data.GetType(), PrefixStyle.Fixed32, 0);

					var compressedBytes = CLZF2.Compress(serializedDataStream.ToArray());
					serializedDataStream = new MemoryStream(compressedBytes);
					// Example: for 1500 compressed bytes, the header stores count 1500 and the
					// checksum of exactly those 1500 bytes. These are the bytes Deserialize reads
					// back and checks.
					var checksumUsingAdler = (int) Adler32.ComputeChecksum(compressedBytes);
					
					protoBufHeader.compressedDataByteCount = compressedBytes.Length;
					protoBufHeader.compressedDataChecksum = checksumUsingAdler;
				}
				
				// The header is written first with the shared serializer rather than the caller's
				// model, so DeserializeMetaData can read it without T.
				new ProtoBufSharedSerializer().SerializeWithLengthPrefix(memoryStream, protoBufHeader, protoBufHeader.GetType(), PrefixStyle.Fixed32, 0);
				

				if (serializedDataStream != null)
				{
					serializedDataStream.WriteTo(memoryStream);
				}
				else
				{
					// In the uncompressed case, the length-prefixed model follows the header
					// directly.
					serializer.SerializeWithLengthPrefix(memoryStream, data, data.GetType(), PrefixStyle.Fixed32, 0);
				}

				bytes = memoryStream.ToArray();
				memoryStream.Close();

				if (serializedDataStream != null)
				{
					serializedDataStream.Close();
				}
			}

			return DeSerializationStatus.Success;
		}
		catch (System.Exception e)
		{
			Debug.LogError("Exception during SerializeProfile: " + e.Message);
		}

		return DeSerializationStatus.Exception;
	}

	public static DeSerializationStatus DeserializeMetaData(byte[] bytes, out List<KeyValuePair<string, string>> metaData)
	{
		metaData = null;
		
		try
		{
			using (var memoryStream = new MemoryStream(bytes))
			{
				if (memoryStream == null)
				{
					Debug.LogError("Can not create memory stream for sceneData");
					return DeSerializationStatus.StreamNotAvailable;
				}

				// Only the header is read. The payload after it is left unread, so metadata can be
				// listed without the model's TypeModel.
				var protoBufHeader = (ProtoBufHeader) new ProtoBufSharedSerializer().DeserializeWithLengthPrefix(memoryStream, null, typeof(ProtoBufHeader), PrefixStyle.Fixed32, 0);
				metaData = protoBufHeader.metaData ?? new List<KeyValuePair<string, string>>();
				
				return DeSerializationStatus.Success;
			}
		}
		catch (System.Exception)
		{
		}

		return DeSerializationStatus.Exception;
	}

	public delegate void OnDeserializationHeaderVersionUpgrade<T>(T data, string oldVersion, string newVersion);

	public static DeSerializationStatus Deserialize<T>(TypeModel serializer, byte[] bytes, out T data, out List<KeyValuePair<string, string>> metaData, OnDeserializationHeaderVersionUpgrade<T> versionUpgradeFunction = null,
		System.Type fallbackHeaderType = null)
	{
		data = default(T);
		metaData = null;
		MemoryStream memoryStream = null;

		try
		{
			using (memoryStream = new MemoryStream(bytes))
			{
				if (memoryStream == null)
				{
					Debug.LogError("Can not create memory stream for profile");
					return DeSerializationStatus.StreamNotAvailable;
				}
				
				ProtoBufSharedSerializer protoBufSharedSerializer = new ProtoBufSharedSerializer();
					
				var compressedDataByteCount = 0;
				var checksum = 0;
				string fileVersion;
					
				try
				{
					var protoBufHeader = (ProtoBufHeader) protoBufSharedSerializer.DeserializeWithLengthPrefix(memoryStream, null, typeof(ProtoBufHeader), PrefixStyle.Fixed32, 0);
					compressedDataByteCount = protoBufHeader.compressedDataByteCount;
					checksum = protoBufHeader.compressedDataChecksum;
					fileVersion = protoBufHeader.version;
					// A missing metadata list becomes an empty one.
					metaData = protoBufHeader.metaData ?? new List<KeyValuePair<string, string>>();
				}
				catch (System.Exception e)
				{
					Debug.LogError("Deserializing Header failed!");
					throw e;
				}
				
				MemoryStream dataStream = null;
				
				if (compressedDataByteCount > 0)
				{
					var compressedBytes = new byte[compressedDataByteCount];
					// Example: finding 1000 bytes when the header promises 1500 means a truncated
					// file and returns FileCorrupt.
					if (memoryStream.Read(compressedBytes, 0, compressedDataByteCount) != compressedDataByteCount)
						return DeSerializationStatus.FileCorrupt;
						
					// The checksum is checked before decompressing, so altered compressed bytes
					// return ChecksumMismatch instead of reaching CLZF2.
					if ((int) Adler32.ComputeChecksum(compressedBytes) != checksum)
						return DeSerializationStatus.ChecksumMismatch;

					byte[] decompressedBytes = CLZF2.Decompress(compressedBytes);
					dataStream = new MemoryStream(decompressedBytes);
				}
				else
				{
					// In the uncompressed case, the model is read from the same stream, straight
					// after the header.
					dataStream = memoryStream;
				}
		
				data = (T)serializer.DeserializeWithLengthPrefix(dataStream, null, typeof(T), PrefixStyle.Fixed32, 0);
				dataStream.Close();
				
				var modelAttribute = typeof(T).GetCustomAttributes(typeof(ProtoBufHeaderAttribute), true).FirstOrDefault() as ProtoBufHeaderAttribute;
				// Versions are compared as strings. With file version "1" and model version "2",
				// the callback receives the deserialized data along with "1" and "2".
				if (modelAttribute != null && modelAttribute.Version != fileVersion)
				{
					Debug.Log("[ProtoBufModelsSerializer] Model of type " + typeof(T) + " was upgraded.\n" +
					          "Serialized version is " + fileVersion + ". New version is " + modelAttribute.Version + "\n" +
					          (versionUpgradeFunction == null ? "No Upgrade function provided!" : "Upgrade function gets called!"));
					
					if (versionUpgradeFunction != null)
					{
						versionUpgradeFunction(data, fileVersion, modelAttribute.Version);
					}
				}
			}

			return DeSerializationStatus.Success;
		}
		catch (System.Exception e)
		{
			// A header failure is logged and rethrown above, so it also ends here. In that case,
			// and if the upgrade callback throws, data may already be set while Exception is
			// returned.
			Debug.LogError("Exception during Deserialize Profile: " + e.Message);
		}
		finally
		{
			if (memoryStream != null)
			{
				memoryStream.Close();
			}
		}

		return DeSerializationStatus.Exception;
	}
}
}
