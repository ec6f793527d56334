/*
 * Renders an orthographic picture of everything a level draws in the XY plane. GetBounds merges
 * the world bounds of the qualifying renderers under the root. AcquireTexture pads that rectangle,
 * sizes a texture from pixelsPerUnit with each side capped at 4096, and renders it with a
 * temporary camera. ReleaseTexture destroys the result once the caller has saved it.
 */
using System.Collections.Generic;
using ZALVETIA.Essentials;
using UnityEngine;
using Object = UnityEngine.Object;
using Rect = UnityEngine.Rect;


	public class RendererBoundsScreenshotGrabber_Config : CSSceneScreenshotGrabber_Config
	{
		public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
		public Color clearColor = Color.black;
		public int pixelsPerUnit = 40;
		public List<string> ignoredSceneObjectsByName = new List<string>();
		/// <summary>
		/// Fraction of half the bounds width or height that is added on each side, clamped to 0..1.
		/// </summary>
		public float borderPercent = 0.05f;
		public LayerMask culling = -1;

		public override Texture2D AcquireTexture (GameObject levelObjectsRoot)
		{
			if (!this.GetBounds (levelObjectsRoot, out var xMin, out var xMax, out var yMin, out var yMax))
			{
				Debug.LogWarning("[CSSceneScreenshotGrabber] Nothing to grab");
				return null;
			}

			Vector2 bottomLeft = new Vector2(xMin, yMin);
			Vector2 topRight = new Vector2(xMax, yMax);

			if (bottomLeft.x == topRight.x || bottomLeft.y == topRight.y)
			{
				Debug.LogWarning("[CSSceneScreenshotGrabber] Nothing to grab");
				return null;
			}

			var clampedBorderPercent = Mathf.Clamp01 (this.borderPercent);
			// Example: bounds x 0..10 and y 0..5 with 0.05 give borders of 0.25 and 0.125, a 10.5
			// by 5.25 unit capture, and 420 by 210 pixels at 40 per unit.
			float borderWidth = (xMax - xMin) / 2 * clampedBorderPercent;
			float borderHeight = (yMax - yMin) / 2 * clampedBorderPercent;

			bottomLeft.x -= borderWidth;
			bottomLeft.y -= borderHeight;
			topRight.x += borderWidth;
			topRight.y += borderHeight;

			var unitScreenshotWidth = topRight.x - bottomLeft.x;
			var unitScreenshotHeight = topRight.y - bottomLeft.y;

			var aspectRatio = unitScreenshotWidth / unitScreenshotHeight;

			int texWidth = Mathf.CeilToInt(this.pixelsPerUnit * unitScreenshotWidth);
			int texHeight = Mathf.CeilToInt(this.pixelsPerUnit * unitScreenshotHeight);

			// A side over 4096 is capped and the other side is rescaled by the aspect ratio. The
			// height check runs second, so it catches a height that a width rescale leaves too
			// large.
			if (texWidth > 4096)
			{
				texWidth = 4096;
				texHeight = (int) (texWidth / aspectRatio);
			}

			if (texHeight > 4096)
			{
				texHeight = 4096;
				texWidth = (int) (texHeight * aspectRatio);
			}

			var renderTexture = new RenderTexture (texWidth, texHeight, 24);
			var cameraHolder = new GameObject ("Screengrabber");
			Vector3 mid = (bottomLeft + topRight) / 2;
			// With its default rotation the camera looks along +Z from z=-100, so near 10 and far
			// 690 cover z from -90 to 590.
			mid = new Vector3 (mid.x, mid.y, -100f);
			cameraHolder.transform.position = mid;

			var cam = cameraHolder.AddComponent<Camera> ();
			cam.targetTexture = renderTexture;
			cam.orthographic = true;
			// Half the padded height; together with the aspect this frames exactly the padded
			// rectangle.
			cam.orthographicSize = unitScreenshotHeight / 2;
			cam.aspect = aspectRatio;
			cam.clearFlags = this.clearFlags;
			cam.backgroundColor = this.clearColor;
			cam.nearClipPlane = 10f;
			cam.farClipPlane = 690f;
			cam.cullingMask = this.culling;
			cam.Render ();

			// ReadPixels copies from the active RenderTexture, so it is set just before the read
			// and cleared after.
			RenderTexture.active = renderTexture;
			var screenshot = new Texture2D (texWidth, texHeight, TextureFormat.RGB24, false);
			screenshot.ReadPixels (new Rect (0, 0, texWidth, texHeight), 0, 0);
			RenderTexture.active = null;

			// The camera object and the RenderTexture it rendered into are destroyed; only the
			// screenshot is handed out.
			Object.DestroyImmediate (cam.gameObject);
			Object.DestroyImmediate (renderTexture);

			return screenshot;
		}

		public override void ReleaseTexture (Texture texture) {
			Object.DestroyImmediate (texture);
		}

		public bool GetBounds( GameObject levelObjectsRoot, out float xMin, out float xMax, out float yMin, out float yMax )
		{
			var renderers = levelObjectsRoot.GetComponentsInChildren<Renderer> ();

			xMin = yMin = Mathf.Infinity;
			xMax =  yMax = Mathf.NegativeInfinity;

			foreach (var renderer in renderers)
			{
				// A renderer counts only if its layer is in the culling mask, it has no
				// ParticleSystem, and neither it nor any ancestor has a name in
				// ignoredSceneObjectsByName.
				if ( culling.ContainsLayer (renderer.gameObject.layer) &&
				      renderer.GetComponent<ParticleSystem> () == null )
				{
					var ignoreObject = false;

					for (var parent = renderer.transform;
					     parent != null;
					     parent = parent.parent)
					{
						if (this.ignoredSceneObjectsByName.Contains (parent.gameObject.name))
						{
							ignoreObject = true;
							break;
						}
					}

					if (!ignoreObject)
					{
						var min = renderer.bounds.min;
						var max = renderer.bounds.max;

						xMin = Mathf.Min (xMin, min.x);
						yMin = Mathf.Min (yMin, min.y);
						xMax = Mathf.Max (xMax, max.x);
						yMax = Mathf.Max (yMax, max.y);
					}
				}
			}

			// False when no renderer qualified, which leaves the infinite seeds, or when the
			// merged rectangle has no width or height.
			return !float.IsInfinity (xMin) && !float.IsInfinity (xMax) &&
			       !float.IsInfinity (yMin) && !float.IsInfinity (yMax) &&
			       xMax > xMin && yMax > yMin;
		}
	}
