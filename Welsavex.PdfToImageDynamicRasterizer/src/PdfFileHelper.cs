/// <summary>
/// Static pass-through helpers that forward to iTextSharp and System.IO calls. They cover rectangle
/// size, dictionary numbers, tokeniser access, seeking, and file copy, existence and delete. The
/// extra char, short and int arguments are ignored, except in the rectangle helper, where they
/// choose between width and height.
/// </summary>
internal sealed class PdfFileHelper {
    internal static float GetRectangleDimension<T0>(T0 rectangle, short key1, int key2) where T0 : iTextSharp.text.Rectangle {
        // Width is returned only when the two keys XOR to 62, for example key1 = 0 and key2 = 62;
        // any other pair gives the height.
        if ((key2 ^ key1) - 62 == 0) {
            return rectangle.Width;
        }
        return rectangle.Height;
    }
    internal static bool AreObjectsEqual<T0, T1>(T1 first, T0 second, short key1, char key2) {
        return first.Equals(second);
    }
    internal static iTextSharp.text.pdf.PdfNumber GetDictionaryNumber<T0, T1>(T1 dictionary, T0 name, char key1, short key2) where T0 : iTextSharp.text.pdf.PdfName where T1 : iTextSharp.text.pdf.PdfDictionary {
        return dictionary.GetAsNumber(name);
    }
    internal static iTextSharp.text.pdf.PrTokeniser GetParserTokeniser<T0>(T0 parser, short key1, int key2) where T0 : iTextSharp.text.pdf.PdfContentParser {
        return parser.Tokeniser;
    }
    internal static void SeekInFile<T0>(T0 file, int position, char key1, int key2) where T0 : iTextSharp.text.pdf.RandomAccessFileOrArray {
        file.Seek(position);
    }
    internal static System.AppDomain GetCurrentDomain(char key1, int key2) {
        return System.AppDomain.CurrentDomain;
    }
    internal static void CopyFile<T0, T1>(T1 sourcePath, T0 destinationPath, bool overwrite, char key1, int key2) where T0 : class where T1 : class {
        // Both paths must actually be strings, because the cast through object throws
        // InvalidCastException for any other type.
        System.IO.File.Copy((string)(object)sourcePath, (string)(object)destinationPath, overwrite);
    }
    internal static bool FileExists<T0>(T0 path, int key1, short key2) where T0 : class {
        return System.IO.File.Exists((string)(object)path);
    }
    internal static void DeleteFile<T0>(T0 path, char key1, short key2) where T0 : class {
        System.IO.File.Delete((string)(object)path);
    }
}
