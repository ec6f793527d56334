/*
 * Computes Adler-32 checksums over a byte array or a string, seeded so a checksum can be continued
 * across chunks. Two sums modulo 65521 are kept: s1 adds each item, and s2 adds each running s1.
 * The result packs s2 into the high 16 bits and s1 into the low 16 bits.
 */
namespace ZALVETIA.Essentials.Math
{
/// <summary>
/// Adler-32 checksum e.g. remote synchronization
/// </summary>

public static class Adler32
{	
	private const int DEFAULT_BLOCK_SIZE = 3800;

	/// <summary>
	/// ComputeChecksum
	/// </summary>
	/// <param name="bytes"> byte array </param>
	public static uint ComputeChecksum(byte[] bytes, uint previousCheckSum = 1)
	{
		uint s1 = previousCheckSum & 65535;
		uint s2 = previousCheckSum >> 16;
		int i = 0;
		int length = bytes.Length;
		while (length > 0)
		{
			// Reducing only after each block of at most 3800 items keeps s2 within uint before the
			// modulo is taken.
			int blockLength = (DEFAULT_BLOCK_SIZE > length ? length : DEFAULT_BLOCK_SIZE);
			length = length - blockLength;
			while ((blockLength = blockLength - 1) >= 0)
			{
				s1 = s1 + (uint)(bytes[i++] & 255);
				s2 = s2 + s1;
			}
			s1 = s1 % 65521;
			s2 = s2 % 65521;
		}
		return s2 << 16 | s1;
	}

	public static uint ComputeChecksum(string array, uint previousCheckSum = 1)
	{
		uint s1 = previousCheckSum & 65535;
		uint s2 = previousCheckSum >> 16;
		int i = 0;
		int length = array.Length;
		while (length > 0)
		{
			int blockLength = (DEFAULT_BLOCK_SIZE > length ? length : DEFAULT_BLOCK_SIZE);
			length = length - blockLength;
			while ((blockLength = blockLength - 1) >= 0)
			{
				// Only the low 8 bits of each char are counted.
				s1 = s1 + (uint)(array[i++] & 255);
				s2 = s2 + s1;
			}
			s1 = s1 % 65521;
			s2 = s2 % 65521;
		}
		return s2 << 16 | s1;
	}
}
}
