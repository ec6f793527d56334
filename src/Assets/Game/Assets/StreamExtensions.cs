/*
 * Copies the rest of one stream into another in 8192-byte chunks.
 */
using System;
using System.IO;

namespace Assets.Game.Assets
{
    public static class StreamExtensions
    {
        public static void CopyTo(this Stream src, Stream dest)
        {
            if (src == null)
            {
                throw new ArgumentNullException("src");
            }

            if (dest == null)
            {
                throw new ArgumentNullException("dest");
            }

            int count;
            byte[] buffer = new byte[8192];
            // A Read result of 0 marks the end of the stream. Copying starts at src's current
            // position, and neither stream is rewound, flushed or closed.
            while ((count = src.Read(buffer, 0, buffer.Length)) != 0)
            {
                dest.Write(buffer, 0, count);
            }
        }
    }
}
