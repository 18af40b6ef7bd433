using System;

namespace PdfPrinting {

    internal sealed partial class ConversionHost {

        /// <summary>
        /// Obtains the code base location of the given assembly.
        /// </summary>
        /// <param name="assembly">
        /// The assembly to inspect.
        /// </param>
        /// <returns>
        /// The code base location as a string.
        /// </returns>
        [System.Security.SecuritySafeCritical]
        internal static string GetAssemblyCodeBase<T0>(T0 assembly, int firstKey, int secondKey) where T0 : System.Reflection.Assembly {
            // The value is a URI-style location, not a plain file system path, so it needs
            // converting before use as a path.
            return assembly.CodeBase;
        }

        /// <summary>
        /// Combines three strings into one string, or replaces the second string
        /// with the third one inside the first string when the selector asks for it.
        /// </summary>
        /// <param name="first">
        /// The first string.
        /// </param>
        /// <param name="second">
        /// The second string.
        /// </param>
        /// <param name="third">
        /// The third string.
        /// </param>
        /// <returns>
        /// The resulting string.
        /// </returns>
        [System.Security.SecuritySafeCritical]
        internal static string ConcatTextParts<T0, T1, T2>(T1 first, T0 second, T2 third, int key, short selector) where T0 : class where T1 : class where T2 : class {
            // The branch is taken only when selector XOR key equals 9; for example key 3 with
            // selector 10 gives 9 and switches to Replace. Any other pair falls through to
            // concatenation.
            if ((selector ^ key) - 8 == 1)
            {
                // Replace throws if first is null, or if second is null or empty; third may be
                // null, which removes every match of second.
                return ((string)(object)first).Replace((string)(object)second, (string)(object)third);
            }
            // Null parts count as empty strings here, so this path never throws on null input.
            return string.Concat((string)(object)first, (string)(object)second, (string)(object)third);
        }

        /// <summary>
        /// Obtains the position of a substring in a string.
        /// </summary>
        /// <param name="text">
        /// The string to search in.
        /// </param>
        /// <param name="value">
        /// The string to find.
        /// </param>
        /// <returns>
        /// The position of the substring in the string.
        /// </returns>
        [System.Security.SecuritySafeCritical]
        internal static int IndexOfText<T0, T1>(T1 text, T0 value, char firstKey, short secondKey) where T0 : class where T1 : class {
            // The search is culture-sensitive, so results can differ from an ordinal search; an
            // empty value returns 0, and null text or value throws.
            return ((string)(object)text).IndexOf((string)(object)value);
        }

        /// <summary>
        /// Converts a string to lower case, or returns it unchanged when the selector asks for it.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static string ToLowerText<T0>(T0 value, int key, char selector) where T0 : class {
            // Taken only when key XOR selector equals 127; for example key 100 with selector 27
            // returns the text without lowering it.
            if ((key ^ selector) - 126 == 1)
            {
                // Convert.ToString of a null string returns null, so this path passes null through
                // instead of throwing.
                return Convert.ToString((string)(object)value);
            }
            // ToLower uses the current culture, so the result can differ between machines; it
            // throws on null.
            return ((string)(object)value).ToLower();
        }

        /// <summary>
        /// Calculates whether a directory exists, or whether the path is empty when the selector asks for it.
        /// </summary>
        /// <param name="path">
        /// The file path.
        /// </param>
        [System.Security.SecuritySafeCritical]
        internal static bool IsExistingDirectoryOrEmpty<T0>(T0 path, short key, short selector) where T0 : class {
            // Taken only when selector XOR key equals 81; for example key 80 with selector 1
            // checks for emptiness instead of the file system.
            if ((selector ^ key) - 80 == 1)
            {
                // Null, empty and whitespace-only paths all count as empty here.
                return string.IsNullOrWhiteSpace((string)(object)path);
            }
            // Returns false rather than throwing for null, empty or inaccessible paths, and false
            // when the path names a file.
            return System.IO.Directory.Exists((string)(object)path);
        }

        /// <summary>
        /// Marks all security of a PDF document to be removed on saving.
        /// </summary>
        /// <param name="document">
        /// The PDF document.
        /// </param>
        /// <param name="remove">
        /// Whether to remove the security.
        /// </param>
        [System.Security.SecuritySafeCritical]
        internal static void RemoveAllSecurity<T0>(T0 document, bool remove, short firstKey, int secondKey) where T0 : org.apache.pdfbox.pdmodel.PDDocument {
            // This only sets a flag; security is actually removed when the document is saved
            // afterwards.
            document.setAllSecurityToBeRemoved(remove);
        }

        /// <summary>
        /// Saves a PDF document to the given file.
        /// </summary>
        /// <param name="document">
        /// The PDF document.
        /// </param>
        /// <param name="path">
        /// The target file path.
        /// </param>
        [System.Security.SecuritySafeCritical]
        internal static void SaveDocument<T0, T1>(T1 document, T0 path, char firstKey, int secondKey) where T0 : class where T1 : org.apache.pdfbox.pdmodel.PDDocument {
            // Call after all changes, including the security flag, since saving writes the
            // document's current state.
            document.save((string)(object)path);
        }

        /// <summary>
        /// Gets the underlying COS document of a PDF document.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static org.apache.pdfbox.cos.COSDocument GetCosDocument<T0>(T0 document, int firstKey, char secondKey) where T0 : org.apache.pdfbox.pdmodel.PDDocument {
            return document.getDocument();
        }

        /// <summary>
        /// Gets the page node of the document catalog.
        /// </summary>
        /// <param name="catalog">
        /// Reference to the document catalog object.
        /// </param>
        [System.Security.SecuritySafeCritical]
        internal static org.apache.pdfbox.pdmodel.PDPageNode GetPageTree<T0>(T0 catalog, short firstKey, char secondKey) where T0 : org.apache.pdfbox.pdmodel.PDDocumentCatalog {
            return catalog.getPages();
        }

        /// <summary>
        /// Formats a string with a single argument.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static string FormatText<T0, T1>(T0 format, T1 argument, char firstKey, int secondKey) where T0 : class {
            // The format must not refer to any index other than {0}, or string.Format throws a
            // FormatException.
            return string.Format((string)(object)format, (object)argument);
        }

        /// <summary>
        /// Gets a calendar for the current time.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static java.util.Calendar GetCalendarInstance(short firstKey, short secondKey) {
            // The calendar uses the default time zone and locale and holds the time at the moment
            // of the call.
            return java.util.Calendar.getInstance();
        }

        /// <summary>
        /// Gets the time of a calendar as a date.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static java.util.Date GetCalendarTime<T0>(T0 calendar, short firstKey, int secondKey) where T0 : java.util.Calendar {
            return calendar.getTime();
        }

        /// <summary>
        /// Gets the resources of a PDF page.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static org.apache.pdfbox.pdmodel.PDResources GetPageResources<T0>(T0 page, short firstKey, int secondKey) where T0 : org.apache.pdfbox.pdmodel.PDPage {
            return page.getResources();
        }

        /// <summary>
        /// Gets a value from a name/value collection.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static string GetNamedValue<T0, T1>(T1 values, T0 name, char firstKey, short secondKey) where T0 : class where T1 : System.Collections.Specialized.NameValueCollection {
            // Returns null when the name is absent; several values under one name come back joined
            // by commas.
            return values.Get((string)(object)name);
        }

        /// <summary>
        /// Loads a TTF font file into a PDF document.
        /// </summary>
        /// <param name="document">
        /// The PDF document.
        /// </param>
        /// <param name="fontFile">
        /// The font file.
        /// </param>
        /// <returns>
        /// A PDTrueTypeFont object.
        /// </returns>
        [System.Security.SecuritySafeCritical]
        internal static org.apache.pdfbox.pdmodel.font.PDTrueTypeFont LoadTrueTypeFont<T0, T1>(T1 document, T0 fontFile, short firstKey, char secondKey) where T0 : java.io.File where T1 : org.apache.pdfbox.pdmodel.PDDocument {
            // The font is tied to this document and must be loaded into the same document that
            // uses it.
            return org.apache.pdfbox.pdmodel.font.PDTrueTypeFont.loadTTF(document, fontFile);
        }

        /// <summary>
        /// Combines three objects into one string.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static string ConcatObjectParts<T0, T1, T2>(T2 first, T0 second, T1 third, int firstKey, char secondKey) {
            // Null objects count as empty strings, so this never throws on null arguments.
            return string.Concat(first, second, third);
        }

        /// <summary>
        /// Sets the last character code of a font.
        /// </summary>
        /// <param name="font">
        /// The PDFont object.
        /// </param>
        /// <param name="lastChar">
        /// The last character code.
        /// </param>
        [System.Security.SecuritySafeCritical]
        internal static void SetLastCharacter<T0>(T0 font, int lastChar, int firstKey, short secondKey) where T0 : org.apache.pdfbox.pdmodel.font.PDFont {
            // This writes only the last character code; the first character and widths must match
            // it for the font range to be consistent.
            font.setLastChar(lastChar);
        }
    }
}
