using UnityEngine;

namespace ZALVETIA.Essentials.Math
{
public static class ColorHelper
{
	/// <summary>
	/// Checks whether each component of A and B is approximately equal
	/// </summary>
	public static bool Approximates(this Color a, Color b)
	{
		// Mathf.Approximately compares each float with a tolerance scaled to its size, not with a
		// fixed epsilon.
		return Mathf.Approximately(a.r, b.r) && Mathf.Approximately(a.g, b.g) && Mathf.Approximately(a.b, b.b) && Mathf.Approximately(a.a, b.a);
	}
}
}
