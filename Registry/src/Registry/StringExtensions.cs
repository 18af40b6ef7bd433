/*
 * String helpers: a position-exact match test, a regex split that can drop trailing empty parts,
 * and conversion of text to signed bytes using the default or a named encoding.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Registry
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Checks whether 'value' occurs in 'source' at position 'index'
        /// </summary>
        internal static bool IsMatchAt(this string source, string value, int index)
        {
            // IndexOf searches from index onward, so only an occurrence starting exactly at index
            // passes; "abcabc", "bc", 1 gives true.
            return source.IndexOf(value, index) == index;
        }

        /// <summary>
        /// Splits 'source' by the pattern and optionally drops trailing empty parts
        /// </summary>
        internal static string[] SplitPath(this string source, string pattern, bool removeTrailingEmpty)
        {
            string[] parts = Regex.Split(source, pattern);

            if (removeTrailingEmpty && parts.Length > 1)
            {
                // Walks back to the last nonempty part: "a/b//" split on "/" gives a, b, "", ""
                // and is resized to a, b; if every part is empty, nothing is removed.
                for (int count = parts.Length; count > 0; count--)
                {
                    if (parts[count - 1].Length > 0)
                    {
                        if (count < parts.Length)
                            Array.Resize(ref parts, count);
                        break;
                    }
                }
            }

            return parts;
        }

        internal static sbyte[] ToSbyteArray(this string text)
        {
            return ToSbyteArray(Encoding.Default, text);
        }

        internal static sbyte[] ToSbyteArrayEncoded(this string text, string encodingName)
        {
            return ToSbyteArray(Encoding.GetEncoding(encodingName), text);
        }

        private static sbyte[] ToSbyteArray(Encoding encoding, string text)
        {
            sbyte[] bytes = new sbyte[encoding.GetByteCount(text)];
            // The runtime accepts this array cast, so GetBytes fills the sbyte array directly and
            // bytes above 127 read back as negative.
            encoding.GetBytes(text, 0, text.Length, (byte[])(object)bytes, 0);
            return bytes;
        }
    }
}
