/*
 * Each method wraps a single call into the console, file system, registry, XML, iTextSharp or
 * PDFBox, and runs it only when the XOR of its last two arguments equals a fixed number. A
 * mismatch never throws. Methods that return a reference give null, and void methods do nothing,
 * so a wrong pair looks like an empty result rather than an error. The methods share no state and
 * need no call order. Generic arguments constrained only to class are cast back with as string, so
 * any other type arrives as null.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.Win32;
using org.apache.pdfbox.cos;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.graphics.color;
using org.apache.pdfbox.pdmodel.graphics.xobject;
using org.apache.pdfbox.preflight;
using org.apache.pdfbox.preflight.exception;

namespace CommandLine.Utility
{
    /// <summary>
    /// PDFJunction's wrappers beside the command line parser. Each acts only when its two last
    /// arguments XOR to its own selector, as the wrappers of PdfBridge do.
    /// </summary>
    public partial class Arguments
    {
        internal static void WriteMessage<T0>(T0 message, int key1, int key2) where T0 : class
        {
            // Subtracting the selector and testing for zero is the same as testing equality; for
            // example 10 ^ 19 is 25, so the message is written.
            if ((key1 ^ key2) - 25 != 0)
                return;
            // A message that is not a string becomes null, and Console.WriteLine then prints only
            // an empty line.
            Console.WriteLine(message as string);
        }

        /// <summary>Selector 19 sets the title, 20 the author, 21 the subject, 22 the keywords, 23 the creator.</summary>
        internal static void SetDocumentInfo<T0, T1>(T0 document, T1 value, int key1, int key2) where T0 : Document where T1 : class
        {
            // Selectors outside 19 to 23 fall through and leave the document unchanged; for
            // example 16 ^ 3 is 19, which adds the title.
            switch (key1 ^ key2)
            {
                case 19:
                    document.AddTitle(value as string);
                    break;
                case 20:
                    document.AddAuthor(value as string);
                    break;
                case 21:
                    document.AddSubject(value as string);
                    break;
                case 22:
                    document.AddKeywords(value as string);
                    break;
                case 23:
                    document.AddCreator(value as string);
                    break;
            }
        }

        internal static Rectangle GetPageSize<T0>(T0 reader, int page, int key1, int key2) where T0 : PdfReader
        {
            if ((key1 ^ key2) - 45 != 0)
                return null;
            // The size has the page's rotation applied, so width and height swap for a page turned
            // 90 degrees; page numbers start at 1.
            return reader.GetPageSizeWithRotation(page);
        }

        internal static string ConvertToString(int value, char key1, char key2)
        {
            // Both chars are promoted to int before the XOR; for example 'A' (65) ^ 'f' (102) is
            // 39, so the number is formatted with the current culture.
            if ((key1 ^ key2) - 39 != 0)
                return null;
            return value.ToString();
        }

        internal static string DecodeBytes<T0>(T0 encoding, byte[] bytes, int key1, int key2) where T0 : Encoding
        {
            if ((key1 ^ key2) - 86 != 0)
                return null;
            // The whole array is decoded; a null array throws ArgumentNullException.
            return encoding.GetString(bytes);
        }

        internal static void CopyFile<T0, T1>(T0 source, T1 destination, bool overwrite, int key1, int key2) where T0 : class where T1 : class
        {
            if ((key1 ^ key2) - 75 != 0)
                return;
            // With overwrite false, an existing destination throws IOException; a non-string path
            // arrives as null and throws ArgumentNullException.
            File.Copy(source as string, destination as string, overwrite);
        }

        internal static Type GetObjectType<T0>(T0 value, int key1, int key2)
        {
            if ((key1 ^ key2) - 127 != 0)
                return null;
            // GetType reports the runtime type, so a null value throws NullReferenceException.
            return value.GetType();
        }

        internal static RegistryKey OpenRegistrySubKey<T0, T1>(RegistryKey root, T0 name, int key1, int key2) where T0 : class
        {
            if ((key1 ^ key2) - 99 != 0)
                return null;
            // OpenSubKey opens the key read-only and returns null for a missing subkey, which
            // looks the same as a wrong selector.
            return root.OpenSubKey(name as string);
        }

        /// <summary>
        /// The type parameters list the path first, but the node comes first among the arguments.
        /// </summary>
        internal static XmlNode SelectXmlNode<T0, T1>(T1 node, T0 xpath, char key1, int key2) where T0 : class where T1 : XmlNode
        {
            if ((key1 ^ key2) - 85 != 0)
                return null;
            // SelectSingleNode returns null when nothing matches, so a caller cannot tell that
            // apart from a wrong pair.
            return node.SelectSingleNode(xpath as string);
        }

        internal static java.util.TimeZone GetTimeZone<T0>(T0 id, int key1, int key2) where T0 : class
        {
            if ((key1 ^ key2) - 38 != 0)
                return null;
            // An unrecognised zone ID gives GMT rather than null.
            return java.util.TimeZone.getTimeZone(id as string);
        }

        internal static COSDocument GetDocument<T0>(T0 document, int key1, char key2) where T0 : PDDocument
        {
            if ((key1 ^ key2) - 30 != 0)
                return null;
            return document.getDocument();
        }

        internal static PDDocumentCatalog GetDocumentCatalog<T0>(T0 document, char key1, int key2) where T0 : PDDocument
        {
            if ((key1 ^ key2) - 124 != 0)
                return null;
            return document.getDocumentCatalog();
        }

        /// <summary>Selector 3 sets the info, 4 the output condition, 5 its identifier, 6 the registry name.</summary>
        internal static void ApplyOutputIntent<T0, T1>(T1 intent, T0 value, int key1, int key2) where T0 : class where T1 : PDOutputIntent
        {
            // For example 7 ^ 4 is 3, which sets the info; other selectors leave the intent
            // untouched.
            switch (key1 ^ key2)
            {
                case 3:
                    intent.setInfo(value as string);
                    break;
                case 4:
                    intent.setOutputCondition(value as string);
                    break;
                case 5:
                    intent.setOutputConditionIdentifier(value as string);
                    break;
                case 6:
                    intent.setRegistryName(value as string);
                    break;
            }
        }

        internal static ValidationResult GetValidationResult<T0>(T0 exception, int key1, char key2) where T0 : SyntaxValidationException
        {
            if ((key1 ^ key2) - 6 != 0)
                return null;
            return exception.getResult();
        }

        internal static PDXObjectImage GetSoftMaskImage<T0>(T0 image, int key1, char key2) where T0 : PDXObjectImage
        {
            if ((key1 ^ key2) - 40 != 0)
                return null;
            return image.getSMaskImage();
        }

        internal static java.util.Map GetResourceMap<T0>(T0 resources, int key1, char key2) where T0 : PDResources
        {
            if ((key1 ^ key2) - 93 != 0)
                return null;
            // Despite the method name, this returns the XObjects of the resources, keyed by
            // resource name.
            return resources.getXObjects();
        }
    }
}
