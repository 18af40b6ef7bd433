/*
 * Wraps .NET, iTextSharp, PDFBox, XMP and log4j calls in static methods that take two extra key
 * arguments. Apart from the jagged-array builder, each method XORs its keys and subtracts a
 * constant. It calls the wrapped member only when the result is zero, or, in the switch forms,
 * uses the result to pick one of several related calls. Any other key pair makes the method do
 * nothing or return a fixed fallback such as null, false or a set number, so callers must pass
 * matching pairs. The two bookmark methods move outline data between iTextSharp's generic
 * dictionaries and Hashtables held in an ArrayList. The classes have no fields, so no state
 * carries over between calls.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using CommandLine.Utility;
using iTextSharp.text.pdf;
using org.apache.jempbox.xmp;
using org.apache.log4j;
using org.apache.pdfbox.cos;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.font;
using org.apache.pdfbox.pdmodel.graphics.color;
using org.apache.pdfbox.preflight;

namespace PdfBridge
{
    internal static class DocumentBridge
    {
        /// <summary>
        /// Builds a rows-by-columns int array of arrays filled with zeros, for example rows 2 and
        /// columns 3 gives two rows of three zeros. A negative row count returns null. A negative
        /// column count returns the outer array with every row left null. Zero rows gives an empty
        /// outer array.
        /// </summary>
        internal static int[][] CreateJaggedArray(int rows, int columns)
        {
            if (rows <= -1)
                return null;
            int[][] result = new int[rows][];
            if (columns <= -1)
                return result;
            for (int index = 0; index < rows; index++)
                result[index] = new int[columns];
            return result;
        }

        internal static Type ResolveComType(Guid classId, char key1, short key2)
        {
            // The COM type is looked up only when key1 XOR key2 is 127. Any other pair returns the
            // Arguments type rather than null, so a mismatch still yields a non-null Type.
            if ((key1 ^ key2) - 127 != 0)
                return typeof(Arguments);
            return Type.GetTypeFromCLSID(classId);
        }

        internal static Encoding GetTextEncoding(int key1, char key2)
        {
            // The XOR minus 84 picks the encoding: XOR 84 gives UTF-8, 85 the system default
            // encoding, and anything else null, which the caller has to handle.
            switch ((key2 ^ key1) - 84)
            {
                case 0:
                    return Encoding.UTF8;
                case 1:
                    return Encoding.Default;
                default:
                    return null;
            }
        }

        internal static Assembly GetAssemblyOfType<T0>(T0 type, int key1, char key2) where T0 : Type
        {
            // The assembly is returned only when the keys XOR to 81; otherwise null.
            if ((key2 ^ key1) - 81 != 0)
                return null;
            return Assembly.GetAssembly(type);
        }

        internal static bool HasDictionaryKey<T0, T1>(T1 dictionary, T0 key, char key1, int key2) where T0 : class where T1 : StringDictionary
        {
            // Unlike most wrappers here, a key mismatch answers true, not false. The key is cast
            // with as, so a non-string key reaches ContainsKey as null.
            if ((key1 ^ key2) - 72 != 0)
                return true;
            return dictionary.ContainsKey(key as string);
        }

        internal static string SubstringFrom<T0>(T0 text, int startIndex, int key1, char key2) where T0 : class
        {
            // Runs only at XOR 125. Substring follows the usual range rule: startIndex may be at
            // most the string's length, and a start equal to the length gives an empty string.
            if ((key1 ^ key2) - 125 != 0)
                return null;
            return (text as string).Substring(startIndex);
        }

        internal static string ConcatenateStrings<T0, T1>(T1 first, T0 second, char key1, char key2) where T0 : class where T1 : class
        {
            // XOR 43 joins the two strings, 44 combines them as path parts, and 45 replaces the
            // first's extension with the second. Any other value gives null. Both arguments go
            // through as, so non-strings act as null.
            switch ((key1 ^ key2) - 43)
            {
                case 0:
                    return string.Concat(first as string, second as string);
                case 1:
                    return Path.Combine(first as string, second as string);
                case 2:
                    return Path.ChangeExtension(first as string, second as string);
                default:
                    return null;
            }
        }

        internal static Logger GetRootLogger(char key1, char key2)
        {
            // Returns log4j's root logger only when the keys XOR to 107.
            if ((key2 ^ key1) - 107 != 0)
                return null;
            return Logger.getRootLogger();
        }

        internal static void SetCategoryLevel<T0, T1>(T0 category, T1 level, short key1, short key2) where T0 : Category where T1 : Level
        {
            // On a key mismatch the method returns without touching the category, so its level
            // stays as it was and no error is raised.
            if ((key2 ^ key1) - 68 != 0)
                return;
            category.setLevel(level);
        }

        internal static Guid CreateGuid(short key1, short key2)
        {
            // Returns a new random Guid at XOR 97, otherwise Guid.Empty, the all-zero default.
            if ((key2 ^ key1) - 97 != 0)
                return default(Guid);
            return Guid.NewGuid();
        }

        internal static string GetDictionaryValue<T0, T1>(T1 dictionary, T0 key, int key1, char key2) where T0 : class where T1 : StringDictionary
        {
            // Runs at XOR 19. The StringDictionary indexer gives null for a key it does not hold,
            // and it matches keys without regard to case.
            if ((key2 ^ key1) - 19 != 0)
                return null;
            return dictionary[key as string];
        }

        internal static string GetFileNamePart<T0>(T0 path, short key1, int key2) where T0 : class
        {
            string text = path as string;
            // XOR minus 4 picks the part. For a path ending in report.pdf, XOR 4 lowercases the
            // whole text and 5 returns report.pdf. XOR 6 uppercases the text, 7 returns report,
            // and 8 returns the directory part. Any other value returns null.
            switch ((key1 ^ key2) - 4)
            {
                case 0:
                    return text.ToLower();
                case 1:
                    return Path.GetFileName(text);
                case 2:
                    return text.ToUpper();
                case 3:
                    return Path.GetFileNameWithoutExtension(text);
                case 4:
                    return Path.GetDirectoryName(text);
                default:
                    return null;
            }
        }

        internal static DirectoryInfo CreateDirectoryInfo<T0>(T0 path, short key1, int key2) where T0 : class
        {
            // Runs at XOR 22. Directory.CreateDirectory makes any missing parent folders and also
            // returns info for a directory that already exists.
            if ((key1 ^ key2) - 22 != 0)
                return null;
            return Directory.CreateDirectory(path as string);
        }

        internal static float GetCosDocumentVersion<T0>(T0 document, char key1, char key2) where T0 : COSDocument
        {
            // A mismatch returns a fixed nonzero float instead of reading the document's version.
            // Callers cannot tell it apart from a real version by its type.
            if ((key1 ^ key2) - 51 != 0)
                return 59.363636f;
            return document.getVersion();
        }

        internal static bool IsResultValid<T0>(T0 result, short key1, char key2) where T0 : ValidationResult
        {
            // A mismatch returns false, which the caller cannot tell apart from a failed
            // validation.
            if ((key2 ^ key1) - 31 != 0)
                return false;
            return result.isValid();
        }

        internal static java.util.List GetAllPages<T0>(T0 catalog, short key1, char key2) where T0 : PDDocumentCatalog
        {
            // XOR 96 returns the catalog's output-intent list and 97 its list of all pages. Other
            // values give null.
            switch ((key2 ^ key1) - 96)
            {
                case 0:
                    return catalog.getOutputIntent();
                case 1:
                    return catalog.getAllPages();
                default:
                    return null;
            }
        }

        internal static java.util.Set GetEntrySet<T0>(T0 map, char key1, int key2) where T0 : java.util.AbstractMap
        {
            // Returns the map's entry set only at XOR 34.
            if ((key1 ^ key2) - 34 != 0)
                return null;
            return map.entrySet();
        }

        internal static PDFontDescriptor GetFontDescriptor<T0>(T0 font, short key1, int key2) where T0 : PDFont
        {
            // Returns the font's descriptor at XOR 49; otherwise null.
            if ((key1 ^ key2) - 49 != 0)
                return null;
            return font.getFontDescriptor();
        }

        internal static COSName GetSubTypeName(char key1, char key2)
        {
            // Hands back the shared SUBTYPE name constant at XOR 27.
            if ((key2 ^ key1) - 27 != 0)
                return null;
            return COSName.SUBTYPE;
        }

        internal static int GetIntPtrSize(char key1, short key2)
        {
            // At XOR 46 this gives the pointer size of the running process, 4 or 8 bytes. A
            // mismatch returns 13, which matches neither.
            if ((key1 ^ key2) - 46 != 0)
                return 13;
            return IntPtr.Size;
        }

        internal static PDDocumentInformation GetDocumentInformation<T0>(T0 document, char key1, char key2) where T0 : PDDocument
        {
            if ((key1 ^ key2) - 18 != 0)
                return null;
            return document.getDocumentInformation();
        }

        internal static void SetDocumentInfoFields<T0, T1>(T1 information, T0 value, char key1, char key2) where T0 : class where T1 : PDDocumentInformation
        {
            // XOR 32 sets Author, 33 Producer and 34 Keywords. Any other value changes nothing. A
            // non-string value is stored as null.
            switch ((key2 ^ key1) - 32)
            {
                case 0:
                    information.setAuthor(value as string);
                    break;
                case 1:
                    information.setProducer(value as string);
                    break;
                case 2:
                    information.setKeywords(value as string);
                    break;
            }
        }

        internal static COSBase GetStreamFilters<T0>(T0 stream, short key1, int key2) where T0 : COSStream
        {
            // Returns the stream's filter entry at XOR 118.
            if ((key2 ^ key1) - 118 != 0)
                return null;
            return stream.getFilters();
        }

        internal static string ObjectToString<T0>(T0 value, char key1, short key2) where T0 : java.lang.Object
        {
            if ((key2 ^ key1) - 30 != 0)
                return null;
            return value.toString();
        }

        internal static uint ConvertToUInt<T0>(T0 text, int key1, int key2) where T0 : class
        {
            // A mismatch returns 0. At XOR 92, Convert.ToUInt32 parses the text and throws on text
            // that is not a number or is out of the unsigned 32-bit range.
            if ((key2 ^ key1) - 92 != 0)
                return default(uint);
            return Convert.ToUInt32(text as string);
        }

        internal static int GetPdfReaderInfo<T0>(T0 reader, int key1, short key2) where T0 : PdfReader
        {
            // XOR 1 returns the page count, 2 the EofPos offset and 3 the permission bits.
            // Anything else returns 13.
            switch ((key1 ^ key2) - 1)
            {
                case 0:
                    return reader.NumberOfPages;
                case 1:
                    return reader.EofPos;
                case 2:
                    return reader.Permissions;
                default:
                    return 13;
            }
        }

        internal static ArrayList GetBookmarks<T0>(T0 reader, short key1, short key2) where T0 : PdfReader
        {
            if ((key2 ^ key1) - 82 != 0)
                return null;
            // The outline comes as generic dictionaries; each becomes a Hashtable. A document with
            // no outline gives null.
            var outline = SimpleBookmark.GetBookmark(reader);
            if (outline == null)
                return null;
            ArrayList list = new ArrayList();
            // Only the top-level entries are copied into each Hashtable. Nested values, such as
            // child outline lists, stay the same objects the reader returned.
            foreach (var entry in outline)
                list.Add(new Hashtable((IDictionary)entry));
            return list;
        }

        internal static IEnumerator GetArrayListEnumerator<T0>(T0 list, int key1, char key2) where T0 : ArrayList
        {
            // Returns an enumerator over the list at XOR 54, or null.
            if ((key1 ^ key2) - 54 != 0)
                return null;
            return list.GetEnumerator();
        }

        internal static object GetHashtableValue<T0, T1>(T0 table, T1 key, char key1, short key2) where T0 : Hashtable
        {
            // Runs at XOR 14. The Hashtable indexer returns null for a missing key, so a missing
            // key looks the same as a key mismatch.
            if ((key2 ^ key1) - 14 != 0)
                return null;
            return table[key];
        }

        internal static string NextTokenString<T0>(T0 tokenizer, int key1, char key2) where T0 : System.util.StringTokenizer
        {
            // Returns the next token at XOR 121.
            if ((key1 ^ key2) - 121 != 0)
                return null;
            return tokenizer.NextToken();
        }

        internal static object[] ToObjectArray<T0>(T0 list, int key1, int key2) where T0 : ArrayList
        {
            // Copies the list into a new object array at XOR 109.
            if ((key1 ^ key2) - 109 != 0)
                return null;
            return list.ToArray();
        }

        internal static void EncryptWriter<T0>(T0 writer, byte[] userPassword, byte[] ownerPassword, int permissions, bool strength128Bits, char key1, short key2) where T0 : PdfWriter
        {
            // On a key mismatch the writer is left without encryption settings, and nothing tells
            // the caller.
            if ((key1 ^ key2) - 41 != 0)
                return;
            writer.SetEncryption(userPassword, ownerPassword, permissions, strength128Bits);
        }

        internal static void ShiftPageNumbersOf<T0>(T0 bookmarks, int pageShift, int[] pageRange, int key1, char key2) where T0 : ArrayList
        {
            if ((key2 ^ key1) - 42 != 0)
                return;
            // The shift works on generic dictionaries; the shifted entries are copied back.
            var outline = new System.Collections.Generic.List<System.util.INullValueDictionary<string, object>>();
            // Each element must be a Hashtable whose keys are strings, or the casts throw.
            foreach (Hashtable entry in bookmarks)
            {
                var copy = new System.util.NullValueDictionary<string, object>();
                foreach (DictionaryEntry item in entry)
                    copy[(string)item.Key] = item.Value;
                outline.Add(copy);
            }
            SimpleBookmark.ShiftPageNumbers(outline, pageShift, pageRange);
            // Results are written back by position, because outline[i] was built from
            // bookmarks[i]. Only keys present in the shifted copy are set; other keys in the
            // Hashtable keep their old values.
            for (int i = 0; i < outline.Count; i++)
                foreach (var item in outline[i])
                    ((Hashtable)bookmarks[i])[item.Key] = item.Value;
        }

        internal static void SetViewerPreferences<T0>(T0 writer, int preferences, int key1, int key2) where T0 : PdfWriter
        {
            if ((key1 ^ key2) - 21 != 0)
                return;
            // Sets the viewer-preference flags at XOR 21.
            writer.ViewerPreferences = preferences;
        }

        internal static void EncryptStamper<T0>(T0 stamper, byte[] userPassword, byte[] ownerPassword, int permissions, bool strength128Bits, char key1, char key2) where T0 : PdfStamper
        {
            // Same gate pattern as EncryptWriter, for a stamper at XOR 6. A mismatch leaves the
            // stamper's output unencrypted.
            if ((key1 ^ key2) - 6 != 0)
                return;
            stamper.SetEncryption(userPassword, ownerPassword, permissions, strength128Bits);
        }

        internal static void CloseStamper<T0>(T0 stamper, short key1, short key2) where T0 : PdfStamper
        {
            // Closes the stamper only at XOR 119. On a mismatch it stays open, and the caller
            // still owns it.
            if ((key2 ^ key1) - 119 != 0)
                return;
            stamper.Close();
        }

        internal static char GetPdfVersionChar<T0>(T0 reader, int key1, int key2) where T0 : PdfReader
        {
            // Returns the reader's version character at XOR 93, otherwise the fixed character 'h'.
            if ((key1 ^ key2) - 93 != 0)
                return 'h';
            return reader.PdfVersion;
        }

        /// <summary>
        /// Holds more wrappers of the same key-gated form as the outer class, and carries no state
        /// of its own.
        /// </summary>
        internal sealed class PdfBridgeHelpers
        {
            internal static string ComposeThreeStrings<T0, T1, T2>(T1 first, T0 second, T2 third, short key1, char key2) where T0 : class where T1 : class where T2 : class
            {
                // XOR 112 joins the three strings and 113 replaces every occurrence of second with
                // third in first. XOR 114 combines all three as path parts. Other values return
                // null.
                switch ((key2 ^ key1) - 112)
                {
                    case 0:
                        return string.Concat(first as string, second as string, third as string);
                    case 1:
                        return (first as string).Replace(second as string, third as string);
                    case 2:
                        return Path.Combine(first as string, second as string, third as string);
                    default:
                        return null;
                }
            }

            internal static Encoding GetEncodingByName<T0>(T0 name, short key1, int key2) where T0 : class
            {
                // Looks up the encoding by name at XOR 86.
                if ((key2 ^ key1) - 86 != 0)
                    return null;
                return Encoding.GetEncoding(name as string);
            }

            internal static int GetBytesOfEncoding<T0, T1>(T1 encoding, T0 text, int charIndex, int charCount, byte[] bytes, int byteIndex, char key1, short key2) where T0 : class where T1 : Encoding
            {
                // On success this returns the number of bytes written. A mismatch returns
                // byteIndex unchanged, so the two results cannot be told apart by value alone.
                if ((key1 ^ key2) - 98 != 0)
                    return byteIndex;
                return encoding.GetBytes(text as string, charIndex, charCount, bytes, byteIndex);
            }

            internal static void AddToDictionary<T0, T1, T2>(T1 dictionary, T0 key, T2 value, int key1, short key2) where T0 : class where T1 : StringDictionary where T2 : class
            {
                if ((key2 ^ key1) - 45 != 0)
                    return;
                // Runs at XOR 45. StringDictionary.Add throws if the key is already present.
                dictionary.Add(key as string, value as string);
            }

            internal static Assembly LoadExecutingAssembly(int key1, int key2)
            {
                // Returns the assembly holding this code at XOR 93.
                if ((key2 ^ key1) - 93 != 0)
                    return null;
                return Assembly.GetExecutingAssembly();
            }

            internal static string GetUriBuilderPath<T0>(T0 builder, short key1, char key2) where T0 : UriBuilder
            {
                if ((key1 ^ key2) - 10 != 0)
                    return null;
                // Returns the builder's path component at XOR 10.
                return builder.Path;
            }

            internal static string GetNameValueItem<T0, T1>(T1 collection, T0 name, char key1, int key2) where T0 : class where T1 : NameValueCollection
            {
                if ((key1 ^ key2) - 52 != 0)
                    return null;
                // Runs at XOR 52. Get joins several values stored under one name with commas.
                return collection.Get(name as string);
            }

            internal static PDDocument LoadPdfDocument<T0>(T0 path, char key1, int key2) where T0 : class
            {
                if ((key1 ^ key2) - 100 != 0)
                    return null;
                // Loads the PDF from the given path at XOR 100. The caller owns the returned
                // document and must close it.
                return PDDocument.load(path as string);
            }

            internal static void SetCosVersion<T0>(T0 document, float version, char key1, short key2) where T0 : COSDocument
            {
                if ((key2 ^ key1) - 34 != 0)
                    return;
                // Sets the low-level document version at XOR 34; otherwise nothing changes.
                document.setVersion(version);
            }

            internal static void GetAllKidsOfNode<T0, T1>(T0 node, T1 kids, short key1, short key2) where T0 : PDPageNode where T1 : java.util.List
            {
                if ((key2 ^ key1) - 85 != 0)
                    return;
                // At XOR 85 the node adds all its descendant kids into the caller's list, which is
                // filled in place.
                node.getAllKids(kids);
            }

            internal static void AddOutputIntentTo<T0, T1>(T1 catalog, T0 outputIntent, char key1, short key2) where T0 : PDOutputIntent where T1 : PDDocumentCatalog
            {
                if ((key2 ^ key1) - 17 != 0)
                    return;
                // Adds the output intent to the catalog at XOR 17.
                catalog.addOutputIntent(outputIntent);
            }

            internal static void ClosePdfDocument<T0>(T0 document, short key1, short key2) where T0 : PDDocument
            {
                if ((key2 ^ key1) - 24 != 0)
                    return;
                // Closes the document only at XOR 24. On a mismatch it stays open.
                document.close();
            }

            internal static java.util.Calendar GetCalendarInstance(int key1, short key2)
            {
                if ((key2 ^ key1) - 54 != 0)
                    return null;
                // Returns a calendar for the current time at XOR 54.
                return java.util.Calendar.getInstance();
            }

            internal static java.util.Date GetCalendarTime<T0>(T0 calendar, short key1, char key2) where T0 : java.util.Calendar
            {
                // Turns the calendar into a Date at XOR 79.
                if ((key1 ^ key2) - 79 != 0)
                    return null;
                return calendar.getTime();
            }

            internal static string GetFontSubType<T0>(T0 font, char key1, int key2) where T0 : PDFont
            {
                // XOR 1 returns the font's subtype and 2 its base font name. Other values return
                // null.
                switch ((key1 ^ key2) - 1)
                {
                    case 0:
                        return font.getSubType();
                    case 1:
                        return font.getBaseFont();
                    default:
                        return null;
                }
            }

            internal static void SetFontBaseName<T0, T1>(T1 font, T0 baseName, int key1, short key2) where T0 : class where T1 : PDFont
            {
                if ((key1 ^ key2) - 36 != 0)
                    return;
                // Renames the font's base font at XOR 36.
                font.setBaseFont(baseName as string);
            }

            internal static void LoadXmlDocument<T0, T1>(T1 document, T0 path, int key1, short key2) where T0 : class where T1 : XmlDocument
            {
                if ((key1 ^ key2) - 10 != 0)
                    return;
                // With no resolver set, external resources the XML refers to are not fetched while
                // loading.
                document.XmlResolver = null;
                document.Load(path as string);
            }

            internal static string FormatStrings<T0, T1>(T0 format, T1 argument, short key1, short key2) where T0 : class
            {
                if ((key1 ^ key2) - 113 != 0)
                    return null;
                // Formats with a single argument at XOR 113. The format must use only placeholder
                // {0}.
                return string.Format(format as string, argument);
            }

            internal static void SetDocumentInfoObject<T0, T1>(T1 document, T0 information, short key1, int key2) where T0 : PDDocumentInformation where T1 : PDDocument
            {
                if ((key1 ^ key2) - 98 != 0)
                    return;
                // Attaches the information dictionary to the document at XOR 98.
                document.setDocumentInformation(information);
            }

            internal static void SetXmpKeywords<T0, T1>(T0 schema, T1 value, short key1, char key2) where T0 : XMPSchemaPDF where T1 : class
            {
                // XOR 115 sets the schema's keywords and 116 its producer. Any other value does
                // nothing.
                switch ((key2 ^ key1) - 115)
                {
                    case 0:
                        schema.setKeywords(value as string);
                        break;
                    case 1:
                        schema.setProducer(value as string);
                        break;
                }
            }

            internal static XMPSchemaBasic AddBasicSchema<T0>(T0 metadata, int key1, short key2) where T0 : XMPMetadata
            {
                if ((key1 ^ key2) - 88 != 0)
                    return null;
                // Adds a basic schema to the metadata at XOR 88 and returns it.
                return metadata.addBasicSchema();
            }

            internal static string GetExceptionMessage<T0>(T0 exception, short key1, int key2) where T0 : Exception
            {
                if ((key2 ^ key1) - 70 != 0)
                    return null;
                // Returns the exception's message at XOR 70.
                return exception.Message;
            }

            internal static string ConcatObjects(object[] values, char key1, char key2)
            {
                if ((key2 ^ key1) - 99 != 0)
                    return null;
                // Runs at XOR 99. string.Concat turns null elements into empty text while joining.
                return string.Concat(values);
            }

            internal static void AddHashtableEntry<T0, T1, T2>(T1 table, T0 key, T2 value, char key1, int key2) where T1 : Hashtable
            {
                if ((key1 ^ key2) - 111 != 0)
                    return;
                // Runs at XOR 111. Hashtable.Add throws if the key is already present.
                table.Add(key, value);
            }

            internal static PdfContentByte GetOverContent<T0>(T0 stamper, int pageNumber, short key1, short key2) where T0 : PdfStamper
            {
                if ((key1 ^ key2) - 72 != 0)
                    return null;
                // Runs at XOR 72 and returns the content layer above the given page. iTextSharp
                // counts pages from 1.
                return stamper.GetOverContent(pageNumber);
            }

            internal static iTextSharp.text.Font GetFontByName<T0>(T0 fontName, float size, int key1, short key2) where T0 : class
            {
                if ((key1 ^ key2) - 1 != 0)
                    return null;
                // Looks the font up by name and size at XOR 1.
                return iTextSharp.text.FontFactory.GetFont(fontName as string, size);
            }

            internal static FileStream CreateFileStream<T0>(T0 path, short key1, short key2) where T0 : class
            {
                if ((key2 ^ key1) - 122 != 0)
                    return null;
                // Runs at XOR 122. File.Create overwrites an existing file, and the caller must
                // dispose the returned stream.
                return File.Create(path as string);
            }
        }
    }
}
