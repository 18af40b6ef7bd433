/*
 * Thin static forwarders, each passing its arguments to a single call on a string, Regex,
 * Encoding, Hashtable, iTextSharp PDF object or System.Xml object and returning that call's result
 * unchanged. Reference-typed generic arguments are cast to string with as, so a non-string
 * argument reaches the library call as null. The nested RegistryHelpers class follows the same
 * pattern, and its AddEntry is what the setters in SettingsRegistry.cs use to fill the entries
 * table. The static helpers read no shared state, so calls need no particular order.
 */
using System;
using System.Collections;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using iTextSharp.text.pdf;

#pragma warning disable CS1591

namespace Registry
{
    internal sealed partial class SettingsRegistry
    {
        /// <summary>
        /// Per-instance key table that the SetXxxEntry methods fill through AddEntry and GetEntries
        /// returns by reference.
        /// </summary>
        public Hashtable entries = new Hashtable();

        [SecuritySafeCritical]
        internal static string[] SplitPattern<T0, T1>(T1 input, T0 pattern, char tag, short code)
            where T0 : class
            where T1 : class
        {
            // Regex.Split throws ArgumentNullException when either cast produced null.
            return Regex.Split(input as string, pattern as string);
        }

        [SecuritySafeCritical]
        internal static int GetStringLength<T0>(T0 text, short tag, short code)
            where T0 : class
        {
            // A non-string argument casts to null, and reading Length on it throws
            // NullReferenceException.
            return (text as string).Length;
        }

        [SecuritySafeCritical]
        internal static int EncodeToBytes<T0, T1>(T1 encoding, T0 text, int charIndex, int charCount, byte[] bytes, int byteIndex, char tag, short code)
            where T0 : class
            where T1 : Encoding
        {
            // Returns the number of bytes written from byteIndex on; Encoding throws
            // ArgumentException if the array lacks room for them.
            return encoding.GetBytes(text as string, charIndex, charCount, bytes, byteIndex);
        }

        [SecuritySafeCritical]
        internal static Hashtable GetReaderInfo<T0>(T0 reader, char tag, int code)
            where T0 : PdfReader
        {
            // The reader's Info is a generic dictionary; its entries are copied into a Hashtable.
            Hashtable info = new Hashtable();
            // The indexer assignment overwrites rather than throwing, so copying never fails on
            // key collisions.
            foreach (var entry in reader.Info)
                info[entry.Key] = entry.Value;
            return info;
        }

        [SecuritySafeCritical]
        internal static int FindLastIndex<T0, T1>(T1 text, T0 value, int code, char tag)
            where T0 : class
            where T1 : class
        {
            // Returns -1 when value is absent; for example "a.b.c" searched for "." gives 3.
            return (text as string).LastIndexOf(value as string);
        }

        [SecuritySafeCritical]
        internal static string GetReaderName<T0>(T0 reader, short tag, int code)
            where T0 : XmlReader
        {
            return reader.Name;
        }

        internal sealed class RegistryHelpers
        {
            [SecuritySafeCritical]
            internal static string[] SplitText<T0, T1>(T0 regex, T1 input, int count, short tag, char code)
                where T0 : Regex
                where T1 : class
            {
                // count caps the number of pieces; splitting "a,b,c" on "," with count 2 gives "a"
                // and "b,c".
                return regex.Split(input as string, count);
            }

            [SecuritySafeCritical]
            internal static int CountBytes<T0, T1>(T0 encoding, T1 text, char tag, int code)
                where T0 : Encoding
                where T1 : class
            {
                return encoding.GetByteCount(text as string);
            }

            [SecuritySafeCritical]
            internal static void AddEntry<T0, T1, T2>(T2 table, T0 key, T1 value, char tag, int code)
                where T2 : Hashtable
            {
                // Hashtable.Add throws ArgumentException when the key is already present and
                // ArgumentNullException for a null key, while a null value is accepted.
                table.Add(key, value);
            }

            [SecuritySafeCritical]
            internal static bool AreEqual<T0, T1>(T0 left, T1 right, char tag, int code)
                where T0 : class
                where T1 : class
            {
                // String value comparison; two non-string arguments both cast to null and compare
                // equal.
                return (left as string) == (right as string);
            }

            [SecuritySafeCritical]
            internal static object LookupValue<T0, T1>(T0 table, T1 key, short tag, char code)
                where T0 : Hashtable
            {
                // The Hashtable indexer yields null for a missing key instead of throwing.
                return table[key];
            }

            [SecuritySafeCritical]
            internal static string ConvertToString<T0>(T0 value, int tag, int code)
            {
                // A null reference argument throws NullReferenceException.
                return value.ToString();
            }

            [SecuritySafeCritical]
            internal static void RemoveKey<T0, T1>(T0 dictionary, T1 key, short tag, int code)
                where T0 : PdfDictionary
                where T1 : PdfName
            {
                dictionary.Remove(key);
            }

            [SecuritySafeCritical]
            internal static XmlNode GetLastChild<T0>(T0 node, short tag, short code)
                where T0 : XmlNode
            {
                // Null when the node has no children.
                return node.LastChild;
            }

            [SecuritySafeCritical]
            internal static XmlNodeType GetNodeType<T0>(T0 reader, short tag, char code)
                where T0 : XmlReader
            {
                // Reports XmlNodeType.None before the reader's first Read.
                return reader.NodeType;
            }
        }
    }
}
#pragma warning restore CS1591
