/*
 * Quaternion extensions for component-wise approximate comparison, relative rotation and 17-digit
 * formatting.
 */
#region --- USING

using UnityEngine;

#endregion


namespace ZALVETIA.Essentials.Math
{
	public static class QuaternionHelper
	{
		#region --- METHODS
		
		public static bool Approximates(this Quaternion a, Quaternion b)
		{
			return
					   Mathf.Approximately(a.x, b.x) &&
					   Mathf.Approximately(a.y, b.y) &&
					   Mathf.Approximately(a.z, b.z) &&
					   Mathf.Approximately(a.w, b.w);
		}
		
		
		public static Quaternion FromToRotation(this Quaternion from, Quaternion to)
		{
			// The result r satisfies r * from == to, because to * Inverse(from) * from cancels to
			// to.
			return to * Quaternion.Inverse(from);
		}


		public static string ToStringG17(this Quaternion q)
		{
			return q.ToString("G17");
		}

		#endregion
	}
}
