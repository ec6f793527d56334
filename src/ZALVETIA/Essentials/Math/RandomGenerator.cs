/*
 * Wraps one shared System.Random; the int Range excludes maxV, and the double Range scales
 * NextDouble into [minV, maxV).
 */
namespace ZALVETIA.Essentials.Math
{
public static class RandomGenerator
{
	public static double value => random.NextDouble();

	public static readonly System.Random random = new System.Random();

	public static int Range(int minV, int maxV)
	{
		return random.Next(minV, maxV);
	}

	public static double Range(double minV, double maxV)
	{
		return random.NextDouble() * (maxV - minV) + minV;
	}
}
}
