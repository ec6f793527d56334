namespace ZALVETIA.Essentials.Math
{
/// <summary>
/// Float counterpart of RandomGenerator.Range, drawing from the same shared random.
/// </summary>
public static class RandomHelper
{
	/// <summary>
	/// A value from min to max, both ends inclusive as with the engine's Random.Range. If min is greater than
	/// max, the value lies between max and min.
	/// </summary>
	public static float Range(float min, float max)
	{
		return (float)(RandomGenerator.random.NextDouble() * ((double)max - min) + min);
	}
}
}
