/*
 * Vector4 extensions: component-wise approximate comparison, two- and three-component swizzles,
 * per-component function application, interval snapping through NumberHelper, and 17-digit
 * formatting.
 */
#region --- USING

using UnityEngine;

#endregion


namespace ZALVETIA.Essentials.Math
{
	public static class Vector4Helper
	{
		#region --- METHODS
		
		public static bool Approximates(this Vector4 v, Vector4 other)
		{
			// Each of the four components must pass Mathf.Approximately on its own.
			return
					   Mathf.Approximately(v.x, other.x) && 
					   Mathf.Approximately(v.y, other.y) && 
					   Mathf.Approximately(v.z, other.z) &&
					   Mathf.Approximately(v.w, other.w);
		}
		
		
		public static Vector2 XY(this Vector4 v)
		{
			return new Vector2(v.x, v.y);
		}
		
		
		public static Vector2 XZ(this Vector4 v)
		{
			return new Vector2(v.x, v.z);
		}
		
		
		public static Vector2 YZ(this Vector4 v)
		{
			return new Vector2(v.y, v.z);
		}


		public static Vector2 XW(this Vector4 v)
		{
			return new Vector2(v.x, v.w);
		}


		public static Vector2 YW(this Vector4 v)
		{
			return new Vector2(v.y, v.w);
		}


		public static Vector2 ZW(this Vector4 v)
		{
			return new Vector2(v.z, v.w);
		}


		/// <summary>
		/// w is dropped, and x, y and z are kept in order.
		/// </summary>
		public static Vector3 XYZ(this Vector4 v)
		{
			return new Vector3(v.x, v.y, v.z);
		}

		#endregion


		#region --- HELPER METHODS


		public static Vector4 Apply(this Vector4 v, System.Func<float, float> function)
		{
			// The function is called once per component, in x, y, z, w order, so a function with
			// state sees them in that order.
			float x = function(v.x);
			float y = function(v.y);
			float z = function(v.z);
			float w = function(v.w);
			return new Vector4(x, y, z, w);
		}
		
		
		public static Vector4 Round(this Vector4 v, float interval)
		{
			// Each component snaps to the nearest multiple of interval with Mathf.Round, and
			// halves go to even: 2.5 at interval 1 gives 2.
			return new Vector4(NumberHelper.Round(v.x, interval), NumberHelper.Round(v.y, interval), NumberHelper.Round(v.z, interval), NumberHelper.Round(v.w, interval));
		}

		public static Vector4 Floor(this Vector4 v, float interval)
		{
			return new Vector4(NumberHelper.Floor(v.x, interval), NumberHelper.Floor(v.y, interval), NumberHelper.Floor(v.z, interval), NumberHelper.Floor(v.w, interval));
		}

		public static Vector4 Ceil(this Vector4 v, float interval)
		{
			return new Vector4(NumberHelper.Ceil(v.x, interval), NumberHelper.Ceil(v.y, interval), NumberHelper.Ceil(v.z, interval), NumberHelper.Ceil(v.w, interval));
		}

		public static string ToStringG17(this Vector4 v)
		{
			return v.ToString("G17");
		}
		#endregion
	}
}
