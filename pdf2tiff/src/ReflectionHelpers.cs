/*
 * Wraps single framework and library calls (app domain and COM type lookup, file system, string
 * and path handling, console output, colors, image encoders, PDF reading and rasterizing) behind
 * static methods that each end with two integer or character arguments. Most methods pass their
 * leading arguments straight to one call and return its result, while CombinePaths and GetPathPart
 * use the trailing pair to pick which operation runs. Generic parameters constrained to class are
 * cast back with `as string`, so a non-string argument reaches the wrapped call as null. No state
 * is shared between methods, so they can be called in any order.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Security;

internal sealed class ReflectionHelpers
{
    [SecuritySafeCritical]
    internal static AppDomain GetCurrentAppDomain(short key, short salt)
    {
        return AppDomain.CurrentDomain;
    }

    [SecuritySafeCritical]
    internal static Type GetTypeFromClsid(Guid clsid, short key, char salt)
    {
        // A wrapper type is returned even for an unregistered CLSID, so the failure only surfaces
        // when CreateInstanceOf activates it.
        return Type.GetTypeFromCLSID(clsid);
    }

    [SecuritySafeCritical]
    internal static object CreateInstanceOf<T0>(T0 type, char key, short salt) where T0 : Type
    {
        // The type needs a public parameterless constructor, otherwise Activator throws.
        return Activator.CreateInstance(type);
    }

    [SecuritySafeCritical]
    internal static DirectoryInfo CreateDirectoryAt<T0>(T0 path, short key, short salt) where T0 : class
    {
        // A non-string path arrives as null, which Directory.CreateDirectory rejects with
        // ArgumentNullException.
        return Directory.CreateDirectory(path as string);
    }

    [SecuritySafeCritical]
    internal static string GetAssemblyCodeBase<T0>(T0 assembly, short key, int salt) where T0 : Assembly
    {
        return assembly.CodeBase;
    }

    [SecuritySafeCritical]
    internal static bool FileExists<T0>(T0 file, int key, short salt) where T0 : FileSystemInfo
    {
        // Exists is cached when first read and does not change until the object is refreshed.
        return file.Exists;
    }

    [SecuritySafeCritical]
    internal static int GetPageCount<T0>(T0 reader, int key, short salt) where T0 : iTextSharp.text.pdf.PdfReader
    {
        return reader.NumberOfPages;
    }

    [SecuritySafeCritical]
    internal static void WriteFormattedLine<T0, T1, T2>(T2 format, T1 firstArgument, T0 secondArgument, short key, char salt) where T2 : class
    {
        // The format's {0} and {1} placeholders receive firstArgument and secondArgument, with
        // value types boxed by the casts.
        Console.WriteLine(format as string, (object) firstArgument, (object) secondArgument);
    }

    [SecuritySafeCritical]
    internal static Color GetDefaultColor(int key, char salt)
    {
        return Color.White;
    }

    [SecuritySafeCritical]
    internal static Color ColorFromArgb(int red, int green, int blue, char key, short salt)
    {
        // The three-component overload makes the color fully opaque, and any component outside 0
        // to 255 throws ArgumentException.
        return Color.FromArgb(red, green, blue);
    }

    internal sealed class StringDecoder
    {
        [SecuritySafeCritical]
        internal static string ReplaceText<T0, T1, T2>(T0 text, T2 oldValue, T1 newValue, short key, int salt) where T0 : class where T1 : class where T2 : class
        {
            return (text as string).Replace(oldValue as string, newValue as string);
        }

        [SecuritySafeCritical]
        internal static string GetTempFolder(short key, short salt)
        {
            // The returned temp path ends with a directory separator.
            return Path.GetTempPath();
        }

        [SecuritySafeCritical]
        internal static Type GetRuntimeType<T0>(T0 value, short key, short salt)
        {
            return value.GetType();
        }

        [SecuritySafeCritical]
        internal static string CombinePaths<T0, T1>(T1 first, T0 second, char key, char salt) where T0 : class where T1 : class
        {
            // The XOR of the two characters minus 80 selects the join: 0 uses Path.Combine, which
            // adds a separator when needed, 1 concatenates as-is, and anything else returns null.
            // For example, key 'P' (80) with salt '\0' gives 80 - 80 = 0.
            switch ((salt ^ key) - 80)
            {
                case 0:
                    return Path.Combine(first as string, second as string);

                case 1:
                    return string.Concat(first as string, second as string);

                default:
                    return null;
            }
        }

        [SecuritySafeCritical]
        internal static int IndexOfValue<T0, T1>(T0 text, T1 value, int key, short salt) where T0 : class where T1 : class
        {
            // The search is culture-sensitive and returns -1 when value is absent or 0 when it is
            // empty.
            return (text as string).IndexOf(value as string);
        }

        [SecuritySafeCritical]
        internal static void CloseReader<T0>(T0 reader, char key, int salt) where T0 : TextReader
        {
            reader.Close();
        }

        [SecuritySafeCritical]
        internal static int GetPointerSize(short key, int salt)
        {
            // This is 4 in a 32-bit process and 8 in a 64-bit one.
            return IntPtr.Size;
        }

        [SecuritySafeCritical]
        internal static string GetPathPart<T0>(T0 path, short key, char salt) where T0 : class
        {
            // The XOR minus 30 selects the result: 0 upper-cases the whole path in the current
            // culture, 1 gives the file name without extension, 2 gives the extension with its
            // dot, and anything else gives null. For example, key 30 with salt 1 gives 31 - 30 =
            // 1, so "a.pdf" becomes "a", while case 2 turns it into ".pdf".
            switch ((key ^ salt) - 30)
            {
                case 0:
                    return (path as string).ToUpper();

                case 1:
                    return Path.GetFileNameWithoutExtension(path as string);

                case 2:
                    return Path.GetExtension(path as string);

                default:
                    return null;
            }
        }

        [SecuritySafeCritical]
        internal static string ConcatFourStrings<T0, T1, T2, T3>(T0 first, T1 second, T3 third, T2 fourth, char key, char salt) where T0 : class where T1 : class where T2 : class where T3 : class
        {
            // Concat treats null as empty, so any non-string argument silently drops out of the
            // result.
            return string.Concat(first as string, second as string, third as string, fourth as string);
        }
    }

    internal sealed class ResourceHelpers
    {
        [SecuritySafeCritical]
        internal static void AddEntry<T0, T1, T2>(T0 dictionary, T2 entryKey, T1 entryValue, short key, int salt) where T0 : StringDictionary where T1 : class where T2 : class
        {
            // StringDictionary stores keys in lower case and throws on a null or duplicate key.
            dictionary.Add(entryKey as string, entryValue as string);
        }

        [SecuritySafeCritical]
        internal static void PrintValue<T0>(T0 value, short key, short salt) where T0 : class
        {
            Console.WriteLine(value as string);
        }

        [SecuritySafeCritical]
        internal static string ToText<T0>(T0 value, short key, int salt)
        {
            return ((object) value).ToString();
        }

        [SecuritySafeCritical]
        internal static string ReadLineText<T0>(T0 reader, int key, char salt) where T0 : TextReader
        {
            // ReadLine returns null once the end of the stream is reached.
            return reader.ReadLine();
        }

        [SecuritySafeCritical]
        internal static void AppendInput<T0, T1>(T1 rasterizer, T0 input, int startPage, int pageCount, short key, int salt) where T0 : ceTe.DynamicPDF.Rasterizer.InputPdf where T1 : ceTe.DynamicPDF.Rasterizer.PdfRasterizer
        {
            rasterizer.AppendPdf(input, startPage, pageCount);
        }

        [SecuritySafeCritical]
        internal static void AppendText<T0, T1>(T1 rasterizer, T0 fileName, char key, short salt) where T0 : class where T1 : ceTe.DynamicPDF.Rasterizer.PdfRasterizer
        {
            rasterizer.AppendPdf(fileName as string);
        }

        [SecuritySafeCritical]
        internal static ImageCodecInfo[] GetImageEncoders(short key, char salt)
        {
            return ImageCodecInfo.GetImageEncoders();
        }

        [SecuritySafeCritical]
        internal static void DeleteFile<T0>(T0 file, char key, char salt) where T0 : FileSystemInfo
        {
            file.Delete();
        }

        [SecuritySafeCritical]
        internal static Graphics CreateGraphics<T0>(T0 image, char key, char salt) where T0 : System.Drawing.Image
        {
            // The caller owns the returned Graphics and must dispose it, and images with an
            // indexed pixel format make FromImage throw.
            return Graphics.FromImage(image);
        }
    }
}
