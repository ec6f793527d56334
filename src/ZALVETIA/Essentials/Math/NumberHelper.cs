/*
 * Static helpers for single numbers: inclusive range tests, parsing with a fallback, snapping to
 * multiples of an interval, parity, index wrapping, a double clamp, a sign that maps zero to zero,
 * non-negative modulo and 17-digit text. Ceil, Floor and Round share RoundToMultiple, which is
 * handed the matching Mathf rounding function.
 */
#region --- USING

using UnityEngine;

#endregion


namespace ZALVETIA.Essentials.Math
{
	public static class NumberHelper
	{
		#region --- METHODS [PUBLIC]
		
		public static bool IsInsideRange(this float value, float lower, float upper)
		{
			return lower <= value && value <= upper;
		}
		
		public static bool IsInsideRange(this int value, int lower, int upper)
		{
			return lower <= value && value <= upper;
		}


		public static float Parse(string value, float fallback)
		{
			float parsedValue;

			// float.TryParse reads with the current culture and returns false on null, so those
			// inputs give fallback.
			if(!float.TryParse(value, out parsedValue))
			{
				parsedValue = fallback;
			}

			return parsedValue;
		}


		public static float Ceil(float f, float interval)
		{
			return RoundToMultiple(f, Mathf.Ceil, interval);
		}

		public static float Floor(float f, float interval)
		{
			return RoundToMultiple(f, Mathf.Floor, interval);
		}

		public static float Round(float f, float interval)
		{
			return RoundToMultiple(f, Mathf.Round, interval);
		}

		private static float RoundToMultiple(float f, System.Func<float, float> function, float interval)
		{
			// The value is divided into interval units, rounded, then scaled back: Round(12.5, 5)
			// gives 2.5, which Mathf.Round takes to the even 2, so the result is 10.
			return function(f / interval) * interval;
		}

		public static bool IsEven(this int i)
		{
			return i % 2 == 0;
		}

		public static bool IsOdd(this int i)
		{
			return !i.IsEven();
		}
		
		public static int WrapIndex(int index, int length)
		{
			// The result stays in 0..length-1 for negatives too: -1 with length 5 gives -1 % 5 =
			// -1, then -1 + 5 = 4, then 4 % 5 = 4.
			return (index % length + length) % length;
		}

		/// <summary>
		/// Does what Mathf.Clamp does, but for doubles.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		/// <param name="min">The lower end of the range.</param>
		/// <param name="max">The upper end of the range.</param>
		/// <returns>The clamped value.</returns>
		public static double Clamp(double value, double min, double max)
		{
			// max is tested first, so when min exceeds max, a value above max returns max.
			return value > max ? max : value < min ? min : value;
		}
		#endregion
		
		#region --- METHODS [STATIC]
		
		public static float ZeroSign(float value)
		{
			if(value < 0)
			{
				return -1;
			}
			else if(value == 0)
			{
				return 0;
			}
			else return 1;
		}
		
		
		public static int ZeroSign(int value)
		{
			if(value < 0)
			{
				return -1;
			}
			else if(value == 0)
			{
				return 0;
			}
			else return 1;
		}
		
		
		public static float SignedFMod(this float n, float m)
		{
			return (n % m + m) % m;
		}
		
		
		public static int SignedIMod(this int n, int m)
		{
			return (n % m + m) % m;
		}

		public static string ToStringG17(this float f)
		{
			return f.ToString("G17");
		}

		#endregion
	}
}
