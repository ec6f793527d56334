using System;

namespace ZALVETIA.Essentials
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The time in UTC as "yyyy-MM-ddTHH:mm:ssZ" (sorts as text in time order), built digit by
        /// digit without culture or format parsing.
        /// </summary>
        public static string ToSortableUtcStringFast(this DateTime dateTime)
        {
            var utc = dateTime.ToUniversalTime();
            var chars = "0000-00-00T00:00:00Z".ToCharArray();
            WriteDigits(chars, 0, 4, utc.Year);
            WriteDigits(chars, 5, 2, utc.Month);
            WriteDigits(chars, 8, 2, utc.Day);
            WriteDigits(chars, 11, 2, utc.Hour);
            WriteDigits(chars, 14, 2, utc.Minute);
            WriteDigits(chars, 17, 2, utc.Second);
            return new string(chars);
        }

        static void WriteDigits(char[] chars, int start, int count, int value)
        {
            for (var i = start + count - 1; i >= start; i--)
            {
                chars[i] = (char)('0' + value % 10);
                value /= 10;
            }
        }
    }
}
