/*
 * Vector3Int extensions: largest absolute component, 2D integer swizzles, per-component function
 * application and per-component clamping.
 */
using System;
using UnityEngine;

namespace ZALVETIA.Essentials.Math
{
	public static class Vector3IntHelper
	{
		public static int GetMaximumAbsoluteComponent(Vector3Int v)
		{
			Vector3Int va = new Vector3Int(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
			// Example: (-7, 4, 0) gives 7.
			return Mathf.Max(va.x, Mathf.Max(va.y, va.z));
		}

		public static Vector2Int XY(this Vector3Int v)
		{
			return new Vector2Int(v.x, v.y);
		}


		public static Vector2Int XZ(this Vector3Int v)
		{
			return new Vector2Int(v.x, v.z);
		}


		public static Vector2Int YZ(this Vector3Int v)
		{
			return new Vector2Int(v.y, v.z);
		}


		public static Vector3Int Apply(this Vector3Int v, Func<int, int> function)
		{
			int x = function(v.x);
			int y = function(v.y);
			int z = function(v.z);
			return new Vector3Int(x, y, z);
		}


		public static Vector3Int Clamp(this Vector3Int v, Vector3Int vMin, Vector3Int vMax)
		{
			// Each axis is clamped on its own with the int overload of Mathf.Clamp, so vMin and
			// vMax act as opposite corners of a box.
			return new Vector3Int(Mathf.Clamp(v.x, vMin.x, vMax.x), Mathf.Clamp(v.y, vMin.y, vMax.y),
			                      Mathf.Clamp(v.z, vMin.z, vMax.z));
		}
	}
}
