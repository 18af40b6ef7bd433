/*
 * Thin wrappers around .NET, WMI, PDFBox and Java calls that forward their first arguments to one
 * library call each and return its result. QueryWmiProperty runs a WMI query and reads one
 * property from the returned objects, and GetWordSize reports 64 or 32 for the operating system.
 * In TextMatches, SetOutputIntentInfo and GetLength, the XOR of seed and check picks which
 * operation runs. DocumentState groups a loaded PDDocument with its title, author and page count.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Security;
using org.apache.pdfbox.cos;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.graphics.color;
using org.apache.pdfbox.preflight;

namespace PdfPrinting
{
    internal sealed class DocumentHelpers
    {
        /// <summary>
        /// Reads one property from every object a WMI query returns. Each loop pass overwrites the
        /// result, so the last object's value is returned; with no results the method returns the
        /// empty string it starts with. If the converted value is not a string, the closing `as
        /// string` gives null.
        /// </summary>
        public String QueryWmiProperty()
        {
            IEnumerable<char> installLocation = string.Empty;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(ConversionHost.Helpers.Helpers2.DecodeString(250979049, '×', null, 0));
            ManagementObjectCollection results = ConversionHost.Helpers.SearchManagementObjects<ManagementObjectSearcher>(searcher, 'ζ', 'Φ');
            object enumerator = ConversionHost.Helpers.GetManagementEnumerator<ManagementObjectCollection>(results, '·', 216);
            try
            {
                while (((ManagementObjectCollection.ManagementObjectEnumerator)enumerator).MoveNext())
                {
                    ManagementBaseObject mo = (ManagementObject)((ManagementObjectCollection.ManagementObjectEnumerator)enumerator).Current;
                    installLocation = ConversionHost.Helpers.Helpers2.ToText<object>(ConversionHost.Helpers.GetManagementProperty<string, ManagementBaseObject>(mo as ManagementObject, ConversionHost.Helpers.Helpers2.DecodeString(250979012, '¶', null, 1), '̣', 854), 967, 975);
                }
            }
            finally
            {
                // The enumerator is held as object, so it is type-checked before disposal. Then
                // the collection and the searcher are disposed, in that order, even if enumeration
                // throws.
                if (!(enumerator as ManagementObjectCollection.ManagementObjectEnumerator == null))
                    ((ManagementObjectCollection.ManagementObjectEnumerator)enumerator).Dispose();
                results.Dispose();
                searcher.Dispose();
            }
            return (string)(installLocation as string);
        }

        /// <summary>
        /// Returns 64 when CheckIs64BitOs reports a 64-bit OS and 32 otherwise; no other value is
        /// possible.
        /// </summary>
        public int GetWordSize()
        {
            int val;
            if (ConversionHost.Helpers.CheckIs64BitOs(838, 843))
                val = 64;
            else
                val = 32;
            return val;
        }

        /// <summary>
        /// The key is cast to String, so a non-string key throws InvalidCastException.
        /// StringDictionary compares keys without regard to case.
        /// </summary>
        [SecuritySafeCritical]
        internal static bool HasEntry<T0, T1>(T0 dictionary, T1 key, int seed, int check) where T0 : StringDictionary where T1 : class
        {
            return dictionary.ContainsKey((String)(object)key);
        }

        /// <summary>
        /// StringDictionary.Add throws ArgumentException when the key, compared without case, is
        /// already present, so callers can use HasEntry first to avoid that.
        /// </summary>
        [SecuritySafeCritical]
        internal static void AddEntry<T0, T1, T2>(T0 dictionary, T1 key, T2 value, int seed, short check) where T0 : StringDictionary where T1 : class where T2 : class
        {
            dictionary.Add((String)(object)key, (String)(object)value);
        }

        [SecuritySafeCritical]
        internal static Type GetObjectType<T0>(T0 instance, int seed, int check) => instance.GetType();

        [SecuritySafeCritical]
        internal static System.Reflection.Assembly GetTypeAssembly<T0>(T0 type, int seed, short check) where T0 : Type => System.Reflection.Assembly.GetAssembly(type);

        [SecuritySafeCritical]
        internal static String GetTempDirectory(char seed, char check) => System.IO.Path.GetTempPath();

        [SecuritySafeCritical]
        internal static Guid CreateGuid(char seed, short check) => Guid.NewGuid();

        /// <summary>
        /// Non-string arguments become null through `as`, and Path.Combine throws
        /// ArgumentNullException on null.
        /// </summary>
        [SecuritySafeCritical]
        internal static String CombinePaths<T0, T1>(T0 first, T1 second, int seed, short check) where T0 : class where T1 : class => System.IO.Path.Combine(first as string, second as string);

        [SecuritySafeCritical]
        internal static ProcessStartInfo GetStartInfo<T0>(T0 process, short seed, int check) where T0 : Process
        {
            return process.StartInfo;
        }

        /// <summary>
        /// Substring throws ArgumentOutOfRangeException when start plus length runs past the end of
        /// text, and null text throws NullReferenceException.
        /// </summary>
        [SecuritySafeCritical]
        internal static String ExtractSubstring<T0>(T0 text, int start, int length, int seed, short check) where T0 : class
        {
            return (text as string).Substring(start, length);
        }

        /// <summary>
        /// Directory.Delete without a recursive flag fails with IOException if the directory still
        /// holds files or subfolders.
        /// </summary>
        [SecuritySafeCritical]
        internal static void DeleteDirectory<T0>(T0 path, char seed, int check) where T0 : class => System.IO.Directory.Delete(path as string);

        [SecuritySafeCritical]
        internal static string GetThrowableMessage<T0>(T0 throwable, char seed, short check) where T0 : java.lang.Throwable
        {
            return throwable.getMessage();
        }

        [SecuritySafeCritical]
        internal static void SetDocumentVersion<T0>(T0 document, float version, int seed, short check) where T0 : COSDocument => document.setVersion(version);

        [SecuritySafeCritical]
        internal static PDDocumentCatalog GetDocumentCatalog<T0>(T0 document, int seed, char check) where T0 : PDDocument => document.getDocumentCatalog();

        [SecuritySafeCritical]
        internal static void AddPage<T0, T1>(T0 document, T1 page, char seed, char check) where T0 : PDDocument where T1 : PDPage => document.addPage(page);

        [SecuritySafeCritical]
        internal static bool IsValid<T0>(T0 result, short seed, int check) where T0 : ValidationResult => result.isValid();
        
        /// <summary>
        /// The XOR of check and seed, minus 41, selects the test. For example, an XOR of 41 gives
        /// case 0, a substring test, and 42 gives case 1, exact ordinal equality. Any other result
        /// returns true without looking at the text.
        /// </summary>
        [SecuritySafeCritical]
        internal static bool TextMatches<T0, T1>(T0 text, T1 value, char seed, char check) where T0 : class where T1 : class
        {
            switch ((check ^ seed) - 41)
            {
                case 0:
                    return (text as string).Contains(value as string);
                case 1:
                    return (text as string).Equals(value as string);
                default:
                    return true;
            }
        }

        /// <summary>
        /// The XOR of check and seed, minus 60, picks the field. An XOR of 60 sets the info text
        /// and 61 sets the output condition identifier. Any other value leaves the intent
        /// unchanged.
        /// </summary>
        [SecuritySafeCritical]
        internal static void SetOutputIntentInfo<T0, T1>(T1 intent, T0 value, char seed, char check) where T0 : class where T1 : PDOutputIntent
        {
            switch ((check ^ seed) - 60)
            {
                case 0:
                    intent.setInfo(value as string);
                    break;
                case 1:
                    intent.setOutputConditionIdentifier(value as string);
                    break;
            }
        }

        [SecuritySafeCritical]
        internal static java.util.Set GetEntrySet<T0>(T0 map, char seed, short check) where T0 : java.util.AbstractMap => map.entrySet();
        
        [SecuritySafeCritical]
        internal static void LoadXmlDocument<T0, T1>(T1 document, T0 path, short seed, short check) where T0 : class where T1 : System.Xml.XmlDocument
        {
            // Clearing XmlResolver before Load stops the document from fetching external DTDs or
            // entities while parsing. Set after Load, it would have no effect on that parse.
            document.XmlResolver = null;
            document.Load(path as string);
        }

        [SecuritySafeCritical]
        internal static void ValidatePreflight<T0>(T0 document, char seed, int check) where T0 : PreflightDocument => document.validate();

        [SecuritySafeCritical]
        internal static java.util.List GetAllPages<T0>(T0 catalog, char seed, char check) where T0 : PDDocumentCatalog => catalog.getAllPages();
        
        /// <summary>
        /// The name says length, but the XOR of seed and check, minus 70, picks the result. An XOR
        /// of 70 parses the text as an Int32, where null gives 0 and non-numeric text throws
        /// FormatException. An XOR of 71 returns the character count, and any other value returns
        /// 5.
        /// </summary>
        [SecuritySafeCritical]
        internal static int GetLength<T0>(T0 text, char seed, char check) where T0 : class
        {
            switch ((seed ^ check) - 70)
            {
                case 0:
                    return Convert.ToInt32(text as string);
                case 1:
                    return (text as string).Length;
                default:
                    return 5;
            }
        }

        [SecuritySafeCritical]
        internal static double ConvertToDouble<T0>(T0 text, short seed, short check) where T0 : class => Convert.ToDouble(text as string);

        [SecuritySafeCritical]
        internal static string CombinePathSegments<T0, T1, T2>(T1 first, T0 second, T2 third, char seed, char check) where T0 : class where T1 : class where T2 : class => System.IO.Path.Combine(first as String, second as String, third as String);

        /// <summary>
        /// Both arguments go through string.Concat, where a null argument contributes an empty
        /// string.
        /// </summary>
        [SecuritySafeCritical]
        internal static string ConcatToString<T0, T1>(T0 first, T1 second, int seed, short check) => string.Concat(first, second);

        /// <summary>
        /// Enum.ToObject throws ArgumentException when enumType is not an enum type.
        /// </summary>
        [SecuritySafeCritical]
        internal static object ToEnumObject<T0>(T0 enumType, int value, char seed, int check) where T0 : Type => Enum.ToObject(enumType, value);

        /// <summary>
        /// Plain field holder with no validation. Nothing here keeps Pages in step with the page
        /// list of Document.
        /// </summary>
        internal sealed class DocumentState
        {
            internal PDDocument Document;
            internal string Title;
            internal string Author;
            internal int Pages;
        }
    }
}
