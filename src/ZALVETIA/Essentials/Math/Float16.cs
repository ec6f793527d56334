using System;

namespace ZALVETIA.Essentials.Math
{
/// <summary>Represents half precision floating point number.</summary>
[Serializable]
public struct Float16
{
	/// <summary>
	/// Raw 16-bit pattern: sign, exponent and mantissa.
	/// </summary>
	private ushort float16;

	public Float16(float f)
	{
		float16 = From32To16(f);
	}
	public Float16(double f)
	{
		// Goes through float first, so doubles are rounded twice.
		float16 = From32To16((float)f);
	}

	/// <summary>
	/// Convert <see cref="Float16"/> to <see cref="System.Single"/> value.
	/// </summary>
	/// <param name="f16">Value to convert to float.</param>
	public static implicit operator float(Float16 f16)
	{
		return From16To32(f16.float16);
	}

	/// <summary>
	/// Convert <see cref="System.Single"/> to <see cref="Float16"/> value.
	/// </summary>
	/// <param name="f">Value to convert to <see cref="Float16"/>.</param>
	public static explicit operator Float16(float f)
	{
		return new Float16(f);
	}

	/// <summary>
	/// Convert a half-precision floating-point value to a single-precision floating-point value.
	/// </summary>
	/// <returns>A single-precision floating-point number that has the same value as <paramref name="hbits"/>.</returns>
	/// <param name="hbits">A 16-bit number, formatted as an <see cref="Float16"/> value.</param>
	static float From16To32(ushort hbits)
	{
		int mant = hbits & 1023;
		int exp = hbits & 31744;
		// All-ones exponent: infinity or NaN keeps its mantissa.
		if (exp == 31744)
			exp = 261120;
		else if (exp != 0)
			exp += 114688;
		else if (mant != 0) {
			// Subnormal half: shift the mantissa left until the implicit bit appears, lowering the
			// exponent once per shift.
			exp = 115712;

			do {
				mant <<= 1;
				exp -= 1024;
			} while ((mant & 1024) == 0);

			mant &= 1023;
		}

		// The sign moves to bit 31 and exponent plus mantissa to their single-precision positions.
		int res = ((hbits & 32768) << 16) | ((exp | mant) << 13);
		return BitConverter.ToSingle(BitConverter.GetBytes(res), 0);
	}

	/// <summary>
	/// Convert a single-precision floating-point value to a <see cref="Float16"/>.
	/// </summary>
	/// <returns>A <see cref="Float16"/> number with the same value as <paramref name="fval"/>.</returns>
	/// <param name="fval">A single-precision floating-point number.</param>
	static ushort From32To16(float fval)
	{
		var ival = BitConverter.ToInt32(BitConverter.GetBytes(fval), 0); //copy single precision float
		int sign = (ival >> 16) & 0x8000;				 //extract sign
		// Adding half of the dropped mantissa range rounds to the nearest value. It can carry into
		// the exponent.
		int exp = (ival & 0x7FFFFFFF) + 0x00001000;		 //extract and round exponent
		if (exp >= 0x47800000) {						 //if exponent is at or above critical value
			if ((ival & 0x7FFFFFFF) >= 0x47800000) {	 //if exponent was already at or above critical value
				if (exp < 0x7F800000)					 //if this wasn't an inf or nan exponent
					return (ushort)(sign | 0x7C00);		 //signed inf
				else									 //else
					return (ushort)(sign | 0x7C00 | ((ival & 0x007FFFFF) >> 13));	//inf nan
			} else
				return (ushort)(sign | 0x7BFF);											//signed max value
		}
		if (exp >= 0x38800000)										//if exponent is at or above normal lower bound
			return (ushort)(sign | ((exp - 0x38000000) >> 13));		//signed norm
		if (exp < 0x33000000)										//if exponent is below critical value
			return (ushort)sign;									//signed 0

		exp = (ival & 0x7FFFFFFF) >> 23;																//extract exponent
		// Subnormal result: restore the implicit bit, round, then shift right by the exponent gap.
		return (ushort)(sign | ((((ival & 0x7FFFFF) | 0x800000) + (0x800000 >> exp - 102)) >> 126 - exp));	//signed denorm
	}
}
}
