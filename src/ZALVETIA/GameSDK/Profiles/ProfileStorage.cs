/*
 * Reads and writes the serialized profile as raw bytes in one file through the FileSystem wrapper.
 * Read returns null on failure. Write logs the outcome and then calls onDone.
 */
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using UnityEngine;
using FS = ZALVETIA.FileSystem.FileSystem;

namespace ZALVETIA.GameSDK.Profiles
{
public static class ProfileStorage
{
	public static string serializedProfileFilename = "Profile.dat";
	
	/// <summary>
	/// With this false, Write always takes the synchronous WriteAllBytesSync path.
	/// </summary>
	public static readonly bool async = false;

	
	public static async Task<bool> DoesProfileExist()
	{
		// The profile counts as existing only when Exists reports Success.
		return await FS.Exists(serializedProfileFilename) == CallResult.Success;
	}
	
	public static async Task<byte[]> Read()
	{
		Debug.Log("[ProfileStorage] Reading profile");
		Response_Data response = await FS.ReadAllBytes(serializedProfileFilename);
		
		// On failure null is returned, whatever the response holds.
		if (response.Result == CallResult.Failure)
		{
			Debug.LogError("[ProfileStorage] Error reading profile: " + serializedProfileFilename);
			return null;
		}
		
		return response.Data;
	}
	
	/// <summary>
	/// Being async void, this cannot be awaited. onDone is the only completion signal and is
	/// invoked after success, failure or a caught exception alike.
	/// </summary>
	public static async void Write(byte[] bytes, System.Action onDone)
	{
		try
		{
			CallResult result;
			if (async)
			{
				result = await FS.WriteAllBytes(serializedProfileFilename, bytes, false);
			}
			else
			{
				result = FS.WriteAllBytesSync(serializedProfileFilename, bytes, false);
			}
			
			if (result == CallResult.Failure)
			{
				Debug.LogError("[ProfileStorage] Error writing profile!");
			}
			else
			{
				Debug.Log("[ProfileStorage] Writing profile complete");
			}
		}
		catch (System.Exception exception)
		{
			Debug.LogError("[ProfileStorage] Error writing profile!\n" + exception);
		}

		onDone?.Invoke();
	}
}
}
