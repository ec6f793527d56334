// Stand-in for CLZF2, the LZF compression helper: a small working LZF coder. A block is a run of
// literals (control byte 0-31: that many plus one bytes follow) or a back reference (control byte:
// length - 2 in its top three bits, 7 meaning one more length byte follows; offset - 1 in its low
// five bits and the next byte).
using System;
using System.IO;

public static class CLZF2
{
    private const int HashBits = 14;
    private const int MaxLiteral = 32;
    private const int MaxOffset = 1 << 13;
    private const int MaxReference = (1 << 8) + (1 << 3);

    public static byte[] Compress(byte[] input)
    {
        var output = new MemoryStream(input.Length + input.Length / 16 + 16);
        var table = new int[1 << HashBits];
        var literalStart = 0;
        var i = 0;
        while (i < input.Length - 2)
        {
            var hash = unchecked((uint)((input[i] << 16) | (input[i + 1] << 8) | input[i + 2]) * 2654435761u) >> (32 - HashBits);
            var candidate = table[hash] - 1;
            table[hash] = i + 1;
            var offset = i - candidate - 1;
            if (candidate >= 0 && offset < MaxOffset && input[candidate] == input[i] && input[candidate + 1] == input[i + 1] && input[candidate + 2] == input[i + 2])
            {
                var length = 3;
                var maxLength = Math.Min(MaxReference, input.Length - i);
                while (length < maxLength && input[candidate + length] == input[i + length])
                    length++;
                WriteLiterals(output, input, literalStart, i);
                var encodedLength = length - 2;
                if (encodedLength < 7)
                {
                    output.WriteByte((byte)((encodedLength << 5) | (offset >> 8)));
                }
                else
                {
                    output.WriteByte((byte)((7 << 5) | (offset >> 8)));
                    output.WriteByte((byte)(encodedLength - 7));
                }
                output.WriteByte((byte)offset);
                i += length;
                literalStart = i;
            }
            else
            {
                i++;
            }
        }
        WriteLiterals(output, input, literalStart, input.Length);
        return output.ToArray();
    }

    private static void WriteLiterals(Stream output, byte[] input, int start, int end)
    {
        while (start < end)
        {
            var count = Math.Min(MaxLiteral, end - start);
            output.WriteByte((byte)(count - 1));
            output.Write(input, start, count);
            start += count;
        }
    }

    public static byte[] Decompress(byte[] input)
    {
        var output = new byte[Math.Max(16, input.Length * 2)];
        var length = 0;
        var i = 0;
        while (i < input.Length)
        {
            int control = input[i++];
            if (control < MaxLiteral)
            {
                var count = control + 1;
                if (i + count > input.Length)
                    throw new InvalidDataException("LZF literal run past the end of the input");
                Ensure(ref output, length + count);
                Buffer.BlockCopy(input, i, output, length, count);
                i += count;
                length += count;
            }
            else
            {
                var count = control >> 5;
                if (count == 7)
                    count += input[i++];
                count += 2;
                var from = length - ((control & 0x1f) << 8) - input[i++] - 1;
                if (from < 0)
                    throw new InvalidDataException("LZF back reference before the start of the output");
                Ensure(ref output, length + count);
                for (var k = 0; k < count; k++)
                    output[length++] = output[from + k];
            }
        }
        Array.Resize(ref output, length);
        return output;
    }

    private static void Ensure(ref byte[] buffer, int size)
    {
        if (size > buffer.Length)
            Array.Resize(ref buffer, Math.Max(size, buffer.Length * 2));
    }
}
