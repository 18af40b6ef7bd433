/*
 * Holds one outline entry, a page number and a title, and a set of static wrappers around
 * configuration, temp path, log4j, process exit, iText, regex, registry and PDFBox parsing and
 * validation calls. Worked example of the selector check: GetTempPath(80, 1) computes 80 XOR 1 =
 * 81, and 81 minus 81 is 0, so it returns the temp path. GetTempPath(80, 0) computes 80, so it
 * returns null. SetDocumentDate and GetDocumentDate use the same difference to choose between two
 * calls instead of gating a single call. MetadataEntry only holds three strings, and
 * MessageCatalog and TextCatalog declare no members.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.Win32;
using org.apache.log4j;
using org.apache.pdfbox.cos;
using org.apache.pdfbox.pdfparser;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.graphics.xobject;
using org.apache.pdfbox.preflight;
using org.apache.pdfbox.preflight.parser;

namespace PdfBridge
{
    /// <summary>
    /// One outline entry of a merged document: the output page where an input file begins, and
    /// its title. The static members are the tool's string table and thin wrappers, each acting
    /// only when its two last arguments XOR to its own selector, as in DocumentBridge.
    /// </summary>
    internal sealed class Bookmark
    {
        public int PageNumber { get; set; }

        public string Title { get; set; }

        /// <summary>The tool's hidden strings; they are not decoded here.</summary>
        internal static string DecodeString(Type type, int index, int salt)
        {
            // The result is null for any type, index and salt.
            return null;
        }

        internal static NameValueCollection GetAppSettings(int key1, char key2)
        {
            if ((key1 ^ key2) - 17 != 0)
                return null;
            return ConfigurationManager.AppSettings;
        }

        internal static string GetTempPath(int key1, int key2)
        {
            if ((key1 ^ key2) - 81 != 0)
                return null;
            return Path.GetTempPath();
        }

        internal static Level GetLevelOff(char key1, int key2)
        {
            if ((key1 ^ key2) - 24 != 0)
                return null;
            return Level.OFF;
        }

        /// <summary>Ends the process with the given exit code.</summary>
        internal static void ExitProcess(int exitCode, char key1, int key2)
        {
            // On a mismatch the method returns without exiting, so the caller keeps running.
            if ((key1 ^ key2) - 65 != 0)
                return;
            Environment.Exit(exitCode);
        }

        internal static string ConcatStrings<T0, T1, T2, T3>(T0 first, T1 second, T2 third, T3 fourth, int key1, int key2) where T0 : class where T1 : class where T2 : class where T3 : class
        {
            if ((key1 ^ key2) - 60 != 0)
                return null;
            // Each argument is cast with as. A non-string or null argument becomes null, which
            // string.Concat treats as empty.
            return string.Concat(first as string, second as string, third as string, fourth as string);
        }

        /// <summary>The reader's Info dictionary in the Hashtable shape the callers index.</summary>
        internal static Hashtable GetReaderInfo<T0>(T0 reader, int key1, int key2) where T0 : PdfReader
        {
            if ((key1 ^ key2) - 57 != 0)
                return null;
            // The result is a new Hashtable filled from reader.Info, so changes to the table do
            // not change the reader's dictionary.
            Hashtable info = new Hashtable();
            foreach (var entry in reader.Info)
                info[entry.Key] = entry.Value;
            return info;
        }

        internal static object IsReaderEncrypted<T0>(T0 reader, int key1, int key2) where T0 : PdfReader
        {
            if ((key1 ^ key2) - 88 != 0)
                return null;
            // On a match the result is the boolean boxed as object. On a mismatch it is null.
            return reader.IsEncrypted();
        }

        internal static string ReplaceWithRegex<T0, T1, T2>(T2 regex, T0 input, T1 replacement, int key1, char key2) where T0 : class where T1 : class where T2 : Regex
        {
            if ((key1 ^ key2) - 72 != 0)
                return null;
            return regex.Replace(input as string, replacement as string);
        }

        internal static void ShowTextAligned<T0, T1>(T1 canvas, int alignment, T0 phrase, float x, float y, float rotation, char key1, char key2) where T0 : Phrase where T1 : PdfContentByte
        {
            if ((key1 ^ key2) - 46 != 0)
                return;
            // Writes the phrase onto the canvas at x, y with the given alignment and rotation.
            ColumnText.ShowTextAligned(canvas, alignment, phrase, x, y, rotation);
        }

        internal static java.util.List GetErrorsList<T0>(T0 result, int key1, int key2) where T0 : ValidationResult
        {
            if ((key1 ^ key2) - 85 != 0)
                return null;
            // Read the errors only after ValidateDocument has run validate on the preflight
            // document.
            return result.getErrorsList();
        }

        /// <summary>Selector 1 sets the modification date, 2 the creation date.</summary>
        internal static void SetDocumentDate<T0, T1>(T1 information, T0 date, int key1, char key2) where T0 : java.util.Calendar where T1 : PDDocumentInformation
        {
            switch ((key1 ^ key2) - 1)
            {
                case 0:
                    information.setModificationDate(date);
                    break;
                case 1:
                    information.setCreationDate(date);
                    break;
            }
        }

        /// <summary>Selector 70 reads the creation date, 71 the modification date.</summary>
        internal static java.util.Calendar GetDocumentDate<T0>(T0 information, int key1, int key2) where T0 : PDDocumentInformation
        {
            // For example, key1 70 with key2 1 gives 71, which is offset 1, so the modification
            // date is returned.
            switch ((key1 ^ key2) - 70)
            {
                case 0:
                    return information.getCreationDate();
                case 1:
                    return information.getModificationDate();
                default:
                    return null;
            }
        }

        internal static object GetRegistryValue<T0, T1>(RegistryKey key, T0 name, int key1, char key2) where T0 : class
        {
            if ((key1 ^ key2) - 91 != 0)
                return null;
            // The value name is cast with as. On a mismatch the registry is not read at all.
            return key.GetValue(name as string);
        }

        internal static void ParseDocument<T0>(T0 parser, int key1, int key2) where T0 : PDFParser
        {
            if ((key1 ^ key2) - 96 != 0)
                return;
            parser.parse();
        }

        internal static PDDocument GetPreflightDocument<T0>(T0 parser, int key1, char key2) where T0 : PreflightParser
        {
            // With selector 0, the call acts only when key1 equals the numeric value of key2.
            if ((key1 ^ key2) - 0 != 0)
                return null;
            return parser.getPDDocument();
        }

        internal static void ValidateDocument<T0>(T0 document, int key1, int key2) where T0 : PreflightDocument
        {
            if ((key1 ^ key2) - 88 != 0)
                return;
            // The outcome is read afterwards through PdfBridge2.GetValidationResult.
            document.validate();
        }

        internal static COSStream GetXObjectStream<T0>(T0 xobject, char key1, int key2) where T0 : PDXObject
        {
            if ((key1 ^ key2) - 111 != 0)
                return null;
            // Returns the stream that holds the XObject's raw data.
            return xobject.getCOSStream();
        }
    }

    internal sealed class MetadataEntry
    {
        public string Name;
        public string Value;
        public string Key;
    }

    /// <summary>Names read through the string table.</summary>
    internal sealed class MessageCatalog
    {
    }

    internal sealed class TextCatalog
    {
    }
}
