/*
 * Thin static forwarders, each passing its arguments straight to one call in the .NET base
 * library, log4j or PDFBox and returning that call's result unchanged. The char, short and int
 * parameters are not read by any method body. Generic arguments constrained only to class are cast
 * through object to string, so passing anything other than a string throws InvalidCastException.
 * The methods share no state and need no call order.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Security;

namespace PdfPrinting
{
    internal sealed partial class ConversionHost
    {
        internal sealed partial class Helpers
        {
            internal sealed partial class DocumentOperations
            {
                [SecuritySafeCritical]
                internal static string GetDictionaryValue<T0, T1>(T0 dictionary, T1 key, char keyA, char keyB) where T0 : StringDictionary where T1 : class
                {
                    // StringDictionary matches keys case-insensitively and returns null for a
                    // missing key, while a null key throws ArgumentNullException.
                    return dictionary[(string)(object)key];
                }

                [SecuritySafeCritical]
                internal static org.apache.log4j.Logger GetRootLogger(char keyA, int keyB)
                {
                    return org.apache.log4j.Logger.getRootLogger();
                }

                [SecuritySafeCritical]
                internal static FileVersionInfo GetFileVersionInfo<T0>(T0 fileName, char keyA, int keyB) where T0 : class
                {
                    // GetVersionInfo throws FileNotFoundException when the path does not exist.
                    return FileVersionInfo.GetVersionInfo((string)(object)fileName);
                }

                [SecuritySafeCritical]
                internal static string GetExceptionStackTrace<T0>(T0 exception, int keyA, int keyB) where T0 : Exception
                {
                    // StackTrace is null for an exception object that was created but never
                    // thrown.
                    return exception.StackTrace;
                }

                [SecuritySafeCritical]
                internal static org.apache.pdfbox.pdmodel.PDDocument LoadDocument<T0>(T0 fileName, short keyA, short keyB) where T0 : class
                {
                    // The returned document holds open resources, so the caller owns it and must
                    // close it.
                    return org.apache.pdfbox.pdmodel.PDDocument.load((string)(object)fileName);
                }

                [SecuritySafeCritical]
                internal static void OpenProtectedDocument<T0, T1>(T0 document, T1 material, char keyA, char keyB) where T0 : org.apache.pdfbox.pdmodel.PDDocument where T1 : org.apache.pdfbox.pdmodel.encryption.DecryptionMaterial
                {
                    // Applies the supplied decryption material to the loaded document, so it needs
                    // a document that has already been loaded.
                    document.openProtection(material);
                }

                [SecuritySafeCritical]
                internal static DirectoryInfo EnsureDirectory<T0>(T0 path, char keyA, int keyB) where T0 : class
                {
                    // CreateDirectory also builds missing parent folders, and returns the existing
                    // directory without error when it is already present.
                    return Directory.CreateDirectory((string)(object)path);
                }

                [SecuritySafeCritical]
                internal static void DeleteFileSystemInfo<T0>(T0 info, short keyA, char keyB) where T0 : FileSystemInfo
                {
                    // On a DirectoryInfo this delete is not recursive and throws IOException if
                    // the folder still has entries.
                    info.Delete();
                }

                [SecuritySafeCritical]
                internal static void CollectAllKids<T0, T1>(T0 node, T1 kids, char keyA, int keyB) where T0 : org.apache.pdfbox.pdmodel.PDPageNode where T1 : java.util.List
                {
                    // Fills the caller-supplied list in place rather than returning a new one.
                    node.getAllKids(kids);
                }

                [SecuritySafeCritical]
                internal static java.util.List GetValidationErrors<T0>(T0 result, char keyA, short keyB) where T0 : org.apache.pdfbox.preflight.ValidationResult
                {
                    java.util.Collection errors = result.getErrorsList();
                    // The as cast yields null when the errors collection is not a java.util.List,
                    // so callers must handle null.
                    return errors as java.util.List;
                }

                [SecuritySafeCritical]
                internal static void AttachOutputIntent<T0, T1>(T0 catalog, T1 intent, char keyA, short keyB) where T0 : org.apache.pdfbox.pdmodel.PDDocumentCatalog where T1 : org.apache.pdfbox.pdmodel.graphics.color.PDOutputIntent
                {
                    catalog.addOutputIntent(intent);
                }

                [SecuritySafeCritical]
                internal static string ConcatenateArguments(object[] parts, char keyA, int keyB)
                {
                    // string.Concat writes null elements as empty strings, so { "a", null, 3 }
                    // becomes "a3".
                    return string.Concat(parts);
                }

                [SecuritySafeCritical]
                internal static java.util.TimeZone GetTimeZoneByName<T0>(T0 name, char keyA, char keyB) where T0 : class
                {
                    // Java returns the GMT zone for an unrecognised name instead of failing.
                    return java.util.TimeZone.getTimeZone((string)(object)name);
                }

                [SecuritySafeCritical]
                internal static string ReadTextLine<T0>(T0 reader, int keyA, int keyB) where T0 : TextReader
                {
                    // ReadLine strips the line terminator and returns null at end of input.
                    return reader.ReadLine();
                }

                [SecuritySafeCritical]
                internal static org.apache.pdfbox.pdmodel.font.PDFontDescriptor ExtractFontDescriptor<T0>(T0 font, int keyA, short keyB) where T0 : org.apache.pdfbox.pdmodel.font.PDFont
                {
                    return font.getFontDescriptor();
                }
            }
        }
    }
}
