/*
 * Static wrappers around string, file, encoding, iText and PDFBox calls, plus DocumentState, which
 * holds one PDDocument and two paths together. Several wrappers use the XOR offset to choose
 * between two or three calls. On no match they fall back to -1, false, 0 or null, depending on the
 * return type. These fallbacks overlap with real results: a -1 from IndexOf means "not found", and
 * 0 is also a valid length or number. A caller therefore cannot tell a mismatch from those real
 * results.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using iTextSharp.text.pdf;
using org.apache.jempbox.xmp;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.preflight;

namespace PdfBridge
{
    /// <summary>
    /// Thin wrappers over framework, iText and PDFBox calls. Each acts only when its two last
    /// arguments XOR to its own selector, and otherwise returns a default, as in DocumentBridge.
    /// </summary>
    internal static partial class PdfBridge2
    {
        /// <summary>The PDF/A converter's working document, its work copy and the original's path.</summary>
        internal sealed class DocumentState
        {
            internal PDDocument Document;
            internal string FilePath;
            internal string OutputPath;
        }

        /// <summary>Selector 56 gives the position of second in first, 57 their ordinal order.</summary>
        internal static int CompareStringValues<T0, T1>(T0 first, T1 second, int key1, int key2) where T0 : class where T1 : class
        {
            // For example, key1 50 with key2 10 gives 56, which is offset 0, so IndexOf is used.
            // Both IndexOf and CompareTo use the current culture's comparison rules.
            switch ((key1 ^ key2) - 56)
            {
                case 0:
                    return (first as string).IndexOf(second as string);
                case 1:
                    return (first as string).CompareTo(second as string);
                default:
                    return -1;
            }
        }

        /// <summary>Selector 2 tests for an empty string, 3 for an existing folder, 5 for a blank string.</summary>
        internal static bool CheckStringOrPath<T0>(T0 text, int key1, char key2) where T0 : class
        {
            // This switch uses the XOR directly, with no offset subtracted. A null text gives true
            // for 2 and 5 and false for 3. Any other value, such as 4, gives false.
            switch (key1 ^ key2)
            {
                case 2:
                    return string.IsNullOrEmpty(text as string);
                case 3:
                    return Directory.Exists(text as string);
                case 5:
                    return string.IsNullOrWhiteSpace(text as string);
                default:
                    return false;
            }
        }

        /// <summary>Selector 65 tests for equal strings, 66 whether first starts with second.</summary>
        internal static bool EvaluateStringTest<T0, T1>(T0 first, T1 second, int key1, int key2) where T0 : class where T1 : class
        {
            // Offset 0 compares the string values with ==, so two nulls are equal. Offset 1 calls
            // StartsWith on the first string, which needs a non-null first argument.
            switch ((key1 ^ key2) - 65)
            {
                case 0:
                    return (first as string) == (second as string);
                case 1:
                    return (first as string).StartsWith(second as string);
                default:
                    return false;
            }
        }

        /// <summary>Selector 95 gives the length of the text, 96 its value as a number.</summary>
        internal static int ToIntValue<T0>(T0 text, char key1, char key2) where T0 : class
        {
            // Offset 1 goes through Convert.ToInt32: a null string gives 0, and non-numeric text
            // throws FormatException.
            switch ((key1 ^ key2) - 95)
            {
                case 0:
                    return (text as string).Length;
                case 1:
                    return Convert.ToInt32(text as string);
                default:
                    return 0;
            }
        }

        internal static string SubstringOf<T0>(T0 text, int startIndex, int length, char key1, int key2) where T0 : class
        {
            if ((key1 ^ key2) - 91 != 0)
                return null;
            // Substring throws when startIndex plus length runs past the end of the text.
            return (text as string).Substring(startIndex, length);
        }

        internal static string NextTokenValue<T0, T1>(T0 tokenizer, T1 delimiters, int key1, int key2) where T0 : System.util.StringTokenizer where T1 : class
        {
            if ((key1 ^ key2) - 42 != 0)
                return null;
            // Returns the next token, split by the given delimiter characters.
            return tokenizer.NextToken(delimiters as string);
        }

        internal static byte[] GetEncodedBytes<T0, T1>(T1 encoding, T0 text, char key1, int key2) where T0 : class where T1 : Encoding
        {
            if ((key1 ^ key2) - 123 != 0)
                return null;
            return encoding.GetBytes(text as string);
        }

        internal static byte[] GetReaderMetadata<T0>(T0 reader, char key1, int key2) where T0 : PdfReader
        {
            if ((key1 ^ key2) - 5 != 0)
                return null;
            return reader.Metadata;
        }

        internal static void AddToList<T0, T1>(T0 list, T1 item, int key1, int key2) where T0 : ArrayList
        {
            if ((key1 ^ key2) - 122 != 0)
                return;
            // ArrayList accepts null items and duplicate items.
            list.Add(item);
        }

        internal static void DeleteFileSystemEntry<T0>(T0 entry, char key1, int key2) where T0 : FileSystemInfo
        {
            if ((key1 ^ key2) - 32 != 0)
                return;
            // On a DirectoryInfo, Delete without a recursive flag fails if the folder is not
            // empty.
            entry.Delete();
        }

        internal static string CombinePaths(string[] paths, int key1, int key2)
        {
            if ((key1 ^ key2) - 63 != 0)
                return null;
            // Path.Combine drops everything before a rooted part, so {"a", "C:\b"} gives "C:\b".
            return Path.Combine(paths);
        }

        internal static string GetAssemblyCodeBase<T0>(T0 assembly, int key1, int key2) where T0 : Assembly
        {
            if ((key1 ^ key2) - 77 != 0)
                return null;
            return assembly.CodeBase;
        }

        internal static string ObjectToString<T0>(T0 value, char key1, int key2)
        {
            if ((key1 ^ key2) - 45 != 0)
                return null;
            // A null reference-type value throws here on a match.
            return value.ToString();
        }

        internal static void WriteFormattedLine<T0, T1>(T1 format, T0 argument, char key1, int key2) where T1 : class
        {
            if ((key1 ^ key2) - 109 != 0)
                return;
            // The argument fills the {0} placeholder in the format.
            Console.WriteLine(format as string, argument);
        }

        /// <summary>Selector 106 reads the author, 107 the producer, 108 the keywords.</summary>
        internal static string GetDocumentInfoField<T0>(T0 information, int key1, int key2) where T0 : PDDocumentInformation
        {
            // For example, key1 100 with key2 11 gives 111, which is offset 5, so the result is
            // null. An XOR of 107 gives the producer.
            switch ((key1 ^ key2) - 106)
            {
                case 0:
                    return information.getAuthor();
                case 1:
                    return information.getProducer();
                case 2:
                    return information.getKeywords();
                default:
                    return null;
            }
        }

        internal static void SetCalendarTimeZone<T0, T1>(T1 calendar, T0 zone, char key1, int key2) where T0 : java.util.TimeZone where T1 : java.util.Calendar
        {
            if ((key1 ^ key2) - 93 != 0)
                return;
            calendar.setTimeZone(zone);
        }

        internal static void SetCalendarTime<T0, T1>(T1 calendar, T0 date, int key1, char key2) where T0 : java.util.Date where T1 : java.util.Calendar
        {
            if ((key1 ^ key2) - 97 != 0)
                return;
            calendar.setTime(date);
        }

        internal static void SaveDocument<T0, T1>(T1 document, T0 path, int key1, int key2) where T0 : class where T1 : PDDocument
        {
            if ((key1 ^ key2) - 26 != 0)
                return;
            // Saves the document to the path given, replacing any file already there.
            document.save(path as string);
        }

        internal static PDPageNode GetPageTree<T0>(T0 catalog, char key1, char key2) where T0 : PDDocumentCatalog
        {
            if ((key1 ^ key2) - 10 != 0)
                return null;
            return catalog.getPages();
        }

        internal static void AddPageToDocument<T0, T1>(T0 document, T1 page, int key1, int key2) where T0 : PDDocument where T1 : PDPage
        {
            if ((key1 ^ key2) - 93 != 0)
                return;
            document.addPage(page);
        }

        internal static object GetPageResources<T0>(T0 page, char key1, char key2) where T0 : PDPage
        {
            if ((key1 ^ key2) - 91 != 0)
                return null;
            return page.findResources();
        }

        internal static XMPSchemaPDF AddPdfSchema<T0>(T0 metadata, char key1, char key2) where T0 : XMPMetadata
        {
            if ((key1 ^ key2) - 0 != 0)
                return null;
            // With selector 0, the call acts only when both keys are equal.
            return metadata.addPDFSchema();
        }

        internal static ValidationResult GetValidationResult<T0>(T0 document, char key1, int key2) where T0 : PreflightDocument
        {
            if ((key1 ^ key2) - 80 != 0)
                return null;
            // The result is filled in by validate, so call this after ValidateDocument.
            return document.getResult();
        }
    }
}
