/*
 * Saves a picture of a level to disk. A config renders a texture from the level root, the bytes
 * are encoded (PNG unless another encoder is given) and written to the path, and the texture goes
 * back to the config for release.
 */
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;


public static class CSSceneScreenshotGrabber
{
	/// <summary>
	/// Used when Grab gets no config: a renderer-bounds config created with its default field
	/// values.
	/// </summary>
	private static CSSceneScreenshotGrabber_Config Config { get; set; }= ScriptableObject.CreateInstance< RendererBoundsScreenshotGrabber_Config>();

	private static byte[] DefaultTextureEncoding(Texture2D texture)
	{
		return texture.EncodeToPNG ();
	}

	public static void Grab(string absolutePath, GameObject levelObjectsRoot, CSSceneScreenshotGrabber_Config config = null, Func<Texture2D, byte[]> textureEncoder = null)
	{
		config = config ?? Config;

		if (!Directory.Exists(Path.GetDirectoryName(absolutePath)))
		{
			Debug.LogError("[CSSceneScreenshotGrabber] Path \"" + absolutePath + "\" not found");
			return;
		}

		Texture2D texture = config.AcquireTexture (levelObjectsRoot);

		if (texture == null || texture.width == 0 || texture.height == 0)
		{
			Debug.LogError("[CSSceneScreenshotGrabber] Texture null or size is 0");
			return;
		}

		Directory.CreateDirectory(Path.GetDirectoryName(absolutePath));

		if (textureEncoder == null)
		{
			textureEncoder = (textureToEncode) => DefaultTextureEncoding(textureToEncode);
		}

		File.WriteAllBytes (absolutePath, textureEncoder?.Invoke(texture));
		// Release goes to the same config that acquired the texture, so acquire and release stay
		// paired.
		config.ReleaseTexture(texture);

		Debug.Log("[CSSceneScreenshotGrabber] Screenshot saved to \"" + absolutePath + "\"");
	}
}

public abstract class CSSceneScreenshotGrabber_Config : ScriptableObject
{
	public abstract Texture2D AcquireTexture (GameObject levelObjectsRoot);
	public abstract void ReleaseTexture (Texture texture);
}
