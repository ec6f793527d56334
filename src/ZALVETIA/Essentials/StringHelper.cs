/*
 * String helpers for quoting, newline lists, hierarchy paths of Unity objects, separator-joined
 * sequences, ordinal prefix and suffix tests, and turning backslash escape pairs into real
 * characters. InString picks among the others by the runtime type of its argument.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    public static class StringHelper
    {
        public static string Quoted(this string s)
        {
            return "\"" + s + "\"";
        }

        /// <summary>
        /// Throws if o is null, since ToString is called on it; InString checks for null before
        /// reaching this.
        /// </summary>
        public static string Quoted(this object o)
        {
            return o.ToString().Quoted();
        }

        /// <summary>
        /// Every string, the last one included, is followed by a newline: a and b give a, newline,
        /// b, newline, and an empty sequence gives an empty string.
        /// </summary>
        public static string List(this IEnumerable<string> strings)
        {
            return strings.Aggregate("", (aggregate, s) => aggregate += s + "\n");
        }

        public static string QuotedList(this IEnumerable<string> strings)
        {
            return strings.Aggregate("", (aggregate, s) => aggregate += s.Quoted() + "\n");
        }

        /// <summary>
        /// Gives the slash-joined hierarchy plus the type name, e.g. a Light on Lamp under Room
        /// gives Room/Lamp.Light.
        /// </summary>
        public static string Path(this Component cmp)
        {
            return cmp.transform.Path() + "." + cmp.GetType().Name;
        }

        public static string Path(this GameObject go)
        {
            return go.transform.Path();
        }

        public static string Path(this Transform transform)
        {
            string path = transform.name;
            while (transform.parent != null)
            {
                transform = transform.parent;
                path = transform.name + '/' + path;
            }

            return path;
        }

        public static string InString(this object o)
        {
            if (o == null)
                return "NULL";
            // A string is IEnumerable<char>, not IEnumerable<string>, so plain strings skip this
            // branch and are quoted by the last line.
            if (o is IEnumerable<string> e)
                return e.QuotedList();
            if (o is Component cmp)
                return cmp.Path();
            if (o is GameObject go)
                return go.transform.Path();
            return o.Quoted();
        }

        /// <summary>
        /// Ordinal character comparison with no culture rules; an empty prefix always matches.
        /// </summary>
        public static bool StartsWithFast(this string str, string prefix)
        {
            if (prefix.Length > str.Length)
                return false;

            for (int i = 0; i < prefix.Length; i++)
            {
                if (str[i] != prefix[i])
                    return false;
            }

            return true;
        }

        public static bool EndsWithFast(this string str, string postfix)
        {
            if (postfix.Length > str.Length)
                return false;

            // Compares from the last character backwards: for hello and lo, the o at 4 meets the o
            // at 1, then the l at 3 meets the l at 0.
            int postfixOffset = str.Length - 1;
            int postfixIndexOffset = postfix.Length - 1;
            for (int i = 0; i < postfix.Length; i++)
            {
                if (str[postfixOffset - i] != postfix[postfixIndexOffset - i])
                    return false;
            }

            return true;
        }

        public static string Stringify<T>(this IEnumerable<T> source, string separator = " ")
        {
            return source.Stringify(separator, delegate(StringBuilder a, T b) { a.Append(b); });
        }

        public static string Stringify<T>(this IEnumerable<T> source, string separator, System.Action<StringBuilder, T> aggregate)
        {
            return Append(new StringBuilder(), source, separator, aggregate).ToString();
        }

        /// <summary>
        /// The separator is written before every item except the first, so nothing trails the last
        /// item and an empty source appends nothing.
        /// </summary>
        public static StringBuilder Append<T>(this StringBuilder builder, IEnumerable<T> source, string separator, System.Action<StringBuilder, T> aggregate)
        {
            bool firstIteration = true;
            foreach (var e in source)
            {
                if (!firstIteration)
                    builder.Append(separator);
                firstIteration = false;
                aggregate(builder, e);
            }

            return builder;
        }

        /// <summary>
        /// Maps the character after a backslash to the one it stands for; a backslash followed by
        /// any other character is left as written.
        /// </summary>
        private static Dictionary<char, char> _escapeLookUp = new Dictionary<char, char>()
        {
            {'\\', '\\'},
            {'n', '\n'},
            {'t', '\t'},
            {'"', '"'},
        };

        /// <summary>
        /// Converts escape characters from string to actual escape char.
        /// E.g. "HelloWorld!\n" -> "HelloWorld!\n" (with linebreak)
        /// </summary>
        public static string Unescape(this string str)
        {
            if (str == null)
                return null;

            int index = 0;
            int escapeChar = str.IndexOf('\\', index);
            int copyStartIndex = 0;
            if (escapeChar < 0)
                return str;
            StringBuilder result = new StringBuilder();
            while (index < str.Length)
            {
                // A backslash at the very end has no following character and is kept, as is a
                // backslash before an unknown character.
                if (escapeChar + 1 < str.Length)
                {
                    char followUpChar = str[escapeChar + 1];
                    if (_escapeLookUp.TryGetValue(followUpChar, out char realEscapeChar))
                    {
                        result.Append(str, copyStartIndex, escapeChar - copyStartIndex);
                        result.Append(realEscapeChar);
                        // Skips both characters of the pair, so in a doubled backslash the second
                        // one cannot start a new escape.
                        index = escapeChar + 2;
                        copyStartIndex = escapeChar + 2;
                        escapeChar = str.IndexOf('\\', index);
                        if (escapeChar < 0)
                            break;
                        continue;
                    }
                }

                index = escapeChar + 1;
                escapeChar = str.IndexOf('\\', index);
                if (escapeChar < 0)
                    break;
            }

            // No known pair was found, so the input is returned as it is rather than rebuilt.
            if (copyStartIndex == 0)
                return str;

            if (copyStartIndex < str.Length)
            {
                // Appends the tail after the last handled pair. E.g. a, backslash, n, b: the
                // backslash is at 1, a is copied, a newline is added, copying resumes at 3, no
                // further backslash is found, and b is appended here.
                result.Append(str, copyStartIndex, str.Length - copyStartIndex);
            }

            return result.ToString();
        }
    }
}
