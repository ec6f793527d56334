using System.Globalization;

namespace ZALVETIA.Essentials.Math
{
/// <summary>
/// Parses numbers written with the invariant culture ('.' as decimal point), whatever the current culture is.
/// </summary>
public static class CultureNeutralParse
{
	/// <summary>
	/// Leading and trailing white space is allowed. Throws like float.Parse on null or malformed text.
	/// </summary>
	public static float Float(string s)
	{
		return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
	}
}
}
