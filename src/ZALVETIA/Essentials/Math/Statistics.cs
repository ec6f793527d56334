/*
 * Counting helpers: factorials by repeated multiplication, binomial coefficients as a ratio of
 * factorials, and the binomial probability C(n,k)·p^k·(1−p)^(n−k). The factorial of 21 or more
 * exceeds the range of long.
 */
namespace ZALVETIA.Essentials.Math
{
public static class Statistics
{
	public static long Factorial(long x)
	{
		if(x <= 1)
			return 1;
		else
		{
			long retValue = x;
			for (long n = 1; n < x; n++)
			{
				retValue *= n;
			}
			return retValue;
		}
	}

	public static long Combination(long a, long b)
	{
		if(a <= 1)
			return 1;

		// For example, Combination(5, 2) = 120 / (2 · 6) = 10.
		return Factorial(a) /
				(Factorial(b) * Factorial(a - b));
	}

	public static double BinomialProbability(int trials, int successes, double probabilityOfSuccess)
	{
		// https://en.wikipedia.org/wiki/Binomial_distribution
		double q = 1.0 - probabilityOfSuccess;
		double combination = Combination(trials, successes);
		double pow1 = System.Math.Pow(probabilityOfSuccess, successes);
		double pow2 = System.Math.Pow(q, trials - successes);

		return combination * pow1 * pow2;
	}
}
}
