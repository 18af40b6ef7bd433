/*
 * Thin static wrappers each forward one call to the .NET base library or to a PDFBox object
 * (document, font, dictionary, document information) and return its result unchanged. They share
 * no state and need no call order. Generic arguments bound only by class are cast through object
 * to string, so a non-string argument fails at run time with InvalidCastException, while null
 * passes through as a null string.
 */
using System;
using System.Diagnostics;
using System.IO;
using org.apache.pdfbox.cos;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.font;

namespace PdfPrinting
{
    internal sealed partial class ConversionHost
    {
        internal sealed partial class Helpers
        {
            internal static string GetExceptionMessage<T0>(T0 exception, int unused1, short unused2) where T0 : Exception
            {
                return exception.Message;
            }

            internal static void CopyFile<T0, T1>(T1 sourcePath, T0 destinationPath, bool overwrite, short unused1, char unused2)
                where T0 : class
                where T1 : class
            {
                // With overwrite false, File.Copy throws IOException when the destination already
                // exists.
                File.Copy((string)(object)sourcePath, (string)(object)destinationPath, overwrite);
            }

            internal static bool IsDocumentEncrypted<T0>(T0 document, short unused1, int unused2) where T0 : PDDocument
            {
                return document.isEncrypted();
            }

            internal static void ExitProcess(int exitCode, short unused1, short unused2)
            {
                // Environment.Exit ends the whole process, so code after a call to this wrapper
                // never runs.
                Environment.Exit(exitCode);
            }

            internal static float GetDocumentVersion<T0>(T0 document, char unused1, int unused2) where T0 : COSDocument
            {
                // The version is the PDF header number as a float, for example 1.4.
                return document.getVersion();
            }

            internal static void CloseDocument<T0>(T0 document, int unused1, char unused2) where T0 : PDDocument
            {
                // After closing, the document must not be used again.
                document.close();
            }

            internal static bool PathExists<T0>(T0 info, char unused1, int unused2) where T0 : FileSystemInfo
            {
                // FileSystemInfo.Exists is cached after first read and is not updated until
                // Refresh is called.
                return info.Exists;
            }

            internal static StreamReader GetProcessOutput<T0>(T0 process, char unused1, int unused2) where T0 : Process
            {
                // Process.StandardOutput throws InvalidOperationException unless output
                // redirection was enabled before the process started.
                return process.StandardOutput;
            }

            internal static bool IsNotEqual<T0, T1>(T0 first, T1 second, char unused1, int unused2)
                where T0 : class
                where T1 : class
            {
                // Because both sides are cast to string, C# uses string's value comparison, not
                // reference comparison: "a" vs "a" gives false, and two nulls give false.
                return (string)(object)first != (string)(object)second;
            }

            internal static string GetFontSubType<T0>(T0 font, short unused1, short unused2) where T0 : PDFont
            {
                return font.getSubType();
            }

            internal static java.util.List GetFontWidths<T0>(T0 font, char unused1, short unused2) where T0 : PDFont
            {
                return font.getWidths();
            }

            internal static void SetFontFirstChar<T0>(T0 font, int firstChar, short unused1, int unused2) where T0 : PDFont
            {
                font.setFirstChar(firstChar);
            }

            internal static void SetDictionaryName<T0, T1, T2>(T2 dictionary, T1 key, T0 value, short unused1, int unused2)
                where T0 : class
                where T1 : COSName
                where T2 : COSDictionary
            {
                dictionary.setName(key, (string)(object)value);
            }

            internal static string CombinePaths(string[] paths, short unused1, char unused2)
            {
                // Path.Combine drops earlier segments when a later one is rooted, so {"out",
                // "/tmp", "x.pdf"} gives "/tmp/x.pdf" on Unix.
                return Path.Combine(paths);
            }

            internal static void SetCalendarTime<T0, T1>(T0 calendar, T1 date, short unused1, short unused2)
                where T0 : java.util.Calendar
                where T1 : java.util.Date
            {
                calendar.setTime(date);
            }

            internal static void SetDocumentInformation<T0, T1>(T1 document, T0 information, int unused1, short unused2)
                where T0 : PDDocumentInformation
                where T1 : PDDocument
            {
                document.setDocumentInformation(information);
            }

            internal static java.util.Calendar GetModificationDate<T0>(T0 information, short unused1, short unused2) where T0 : PDDocumentInformation
            {
                return information.getModificationDate();
            }
        }
    }
}
