/*
 * Vector3 extensions: largest absolute component, approximate equality, 2D swizzles, projection,
 * rotation about one axis, per-component apply, clamp, interval snapping, integer rounding,
 * parsing from text and widening to Vector4. Snapping hands each component to NumberHelper, and
 * ToVector3 expects a parenthesised, comma-separated text.
 */
#region --- USING

using System;
using UnityEngine;

#endregion


namespace ZALVETIA.Essentials.Math
{
	public static class Vector3Helper
	{
		#region --- METHODS
		
		public static float GetMaximumAbsoluteComponent(Vector3 v)
		{
			Vector3 va = new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
			// Example: (-5, 2, 3) gives 5.
			return Mathf.Max(va.x, Mathf.Max(va.y, va.z));
		}


		public static bool Approximates(this Vector3 v, Vector3 other)
		{
			// Each component is compared with Mathf.Approximately on its own, not by distance.
			return Mathf.Approximately(v.x, other.x) && Mathf.Approximately(v.y, other.y) && Mathf.Approximately(v.z, other.z);
		}
		
		
		public static Vector2 XY(this Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}
		
		
		public static Vector2 XZ(this Vector3 v)
		{
			return new Vector2(v.x, v.z);
		}
		
		
		public static Vector2 YZ(this Vector3 v)
		{
			return new Vector2(v.y, v.z);
		}


		public static Vector3 Project(this Vector3 v, Vector3 onNormal)
		{
			return onNormal * (Vector3.Dot(v, onNormal) / onNormal.sqrMagnitude);
		}


		public static Vector3 RotateAroundX(this Vector3 v, float angleInDegrees)
		{
			// Setting eulerAngles replaces all four components, so the zeroed default quaternion
			// has no effect; angles are in degrees.
			return new Quaternion
				{
					eulerAngles = new Vector3(angleInDegrees, 0, 0)
				} * v;
		}


		public static Vector3 RotateAroundY(this Vector3 v, float angleInDegrees)
		{
			return new Quaternion
				{
					eulerAngles = new Vector3(0, angleInDegrees, 0)
				} * v;
		}


		public static Vector3 RotateAroundZ(this Vector3 v, float angleInDegrees)
		{
			return new Quaternion
				{
					eulerAngles = new Vector3(0, 0, angleInDegrees)
				} * v;
		}

		#endregion


		#region --- HELPER METHODS


		public static Vector3 Apply(this Vector3 v, Func<float, float> function)
		{
			float x = function(v.x);
			float y = function(v.y);
			float z = function(v.z);
			return new Vector3(x, y, z);
		}
		
		
		public static Vector3 Clamp(this Vector3 v, Vector3 vMin, Vector3 vMax)
		{
			return new Vector3(Mathf.Clamp(v.x, vMin.x, vMax.x), Mathf.Clamp(v.y, vMin.y, vMax.y), Mathf.Clamp(v.z, vMin.z, vMax.z));
		}


		public static Vector3 Round(this Vector3 v, float interval)
		{
			return new Vector3(NumberHelper.Round(v.x, interval), NumberHelper.Round(v.y, interval), NumberHelper.Round(v.z, interval));
		}

		public static Vector3 Floor(this Vector3 v, float interval)
		{
			return new Vector3(NumberHelper.Floor(v.x, interval), NumberHelper.Floor(v.y, interval), NumberHelper.Floor(v.z, interval));
		}

		public static Vector3 Ceil(this Vector3 v, float interval)
		{
			return new Vector3(NumberHelper.Ceil(v.x, interval), NumberHelper.Ceil(v.y, interval), NumberHelper.Ceil(v.z, interval));
		}


		public static Vector3Int RoundToInt(this Vector3 v)
		{
			// Mathf.RoundToInt sends halves to the even integer: (2.5, 3.5, -0.5) gives (2, 4, 0).
			return new Vector3Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
		}
		
		
		public static Vector3 ToVector3(this string s)
		{
			try
			{
				// The first and last characters are dropped, then the text splits on commas; items
				// beyond the third are ignored.
				string[] items = s.Substring(1, s.Length - 2).Split(',');
				return new Vector3(CultureNeutralParse.Float(items[0]),
				                   CultureNeutralParse.Float(items[1]),
				                   CultureNeutralParse.Float(items[2]));
			}
			catch(Exception)
			{
				// Any exception in the try ends here, such as from a null string, one shorter than
				// two characters, or fewer than three items. The zero result cannot be told apart
				// from parsed zeros.
				Debug.LogError("[Vector3Helper:ToVector3]: Input string was in the wrong format!");
				return Vector3.zero;
			}
		}


		public static Vector4 ToVector4(this Vector3 v)
		{
			return new Vector4(v.x, v.y, v.z, 0);
		}

		public static string ToStringG17(this Vector3 v)
		{
			return v.ToString("G17");
		}

		#endregion
	}
}
