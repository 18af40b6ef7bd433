/*
 * Thin static wrappers the conversion host uses to parse text, format file names, draw one aligned
 * iTextSharp phrase and read public fields through reflection. Each generic argument is cast or
 * passed straight to the framework or library call, so that call's exceptions reach the caller
 * unchanged.
 */
namespace PdfPrinting
{
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    ///     Provides a set of <see langword="static"/> helpful methods.
    /// </summary>
    internal sealed partial class ConversionHost
    {
        internal sealed partial class Helpers
        {
            [global::System.Security.SecuritySafeCritical]
            internal static int ParseInt<T0>(T0 text, char key, short mode) where T0 : class
            {
                // A non-string argument fails the cast, and null, non-numeric or out-of-range text
                // makes int.Parse throw; parsing follows the current culture.
                return int.Parse((string)(object)text);
            }

            [global::System.Security.SecuritySafeCritical]
            internal static string FormatFileName<T0>(T0 path, char key, char mode) where T0 : class
            {
                string fileName = (string)(object)path;
                // The XOR of the two characters, minus 8, picks the operation; for example key 'a'
                // (97) and mode 'h' (104) give 9 - 8 = 1, so case 1 returns the name with its
                // extension.
                switch ((key ^ mode) - 8)
                {
                    case 0:
                        // Upper-casing follows the current culture.
                        return fileName.ToUpper();
                    case 1:
                        return Path.GetFileName(fileName);
                    case 2:
                        return Path.GetFileNameWithoutExtension(fileName);
                    case 3:
                        return Path.GetExtension(fileName);
                    // Any other result, including a negative one, yields null.
                    default:
                        return null;
                }
            }

            [global::System.Security.SecuritySafeCritical]
            internal static void DrawAlignedText<T0, T1>(T0 canvas, int alignment, T1 phrase, float x, float y, float rotation, short key, char mode) where T0 : iTextSharp.text.pdf.PdfContentByte where T1 : iTextSharp.text.Phrase
            {
                // Writes the phrase as one unwrapped line at (x, y), rotated by the given angle in
                // degrees.
                iTextSharp.text.pdf.ColumnText.ShowTextAligned(canvas, alignment, phrase, x, y, rotation);
            }

            [global::System.Security.SecuritySafeCritical]
            internal static FieldInfo[] GetFieldInfos<T0>(T0 type, int key, char mode) where T0 : Type
            {
                // Returns only public fields, both instance and static.
                return type.GetFields();
            }

            [global::System.Security.SecuritySafeCritical]
            internal static object ReadFieldValue<T0, T1>(T0 field, T1 instance, short key, char mode) where T0 : FieldInfo
            {
                // For a static field the instance argument is ignored.
                return field.GetValue(instance);
            }
        }
    }
}
