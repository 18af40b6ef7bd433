/*
 * Wraps single calls to .NET and DynamicPDF Rasterizer operations (regex, string, dictionary,
 * file, image, console, process exit) in static generic methods. Each method runs its call only
 * when the XOR of its two trailing key arguments equals a fixed constant. Otherwise it returns a
 * fixed fallback (null, false, true, Guid.Empty or a constant number) or does nothing. Type
 * parameters constrained only to class are cast through object to string, so a non-string argument
 * throws InvalidCastException once the gate opens. The nested RasterOperations holds the
 * rasterizer, image and process helpers, and OptionsHolder carries a StringDictionary.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using ceTe.DynamicPDF.Rasterizer;

internal sealed class RasterHelpers
{
	[System.Security.SecuritySafeCritical]
	internal static bool DictionaryHasKey<T0, T1>(T0 dictionary, T1 key, int keyA, short keyB) where T0 : StringDictionary where T1 : class
	{
		// For example, keyA 32 and keyB 7 give 32 ^ 7 = 39, so the lookup runs. Any other pair
		// returns false, the same as a missing key, so a caller cannot tell the two outcomes
		// apart.
		if ((keyB ^ keyA) == 39)
		{
			// The double cast compiles for any reference type, but it only succeeds at runtime
			// when key is actually a string.
			return dictionary.ContainsKey((string)(object)key);
		}
		return false;
	}

	[System.Security.SecuritySafeCritical]
	internal static string ReplaceWithRegex<T0, T1, T2>(T1 regex, T0 input, T2 replacement, short keyA, int keyB) where T0 : class where T1 : Regex where T2 : class
	{
		if ((keyB ^ keyA) == 2)
		{
			return regex.Replace((string)(object)input, (string)(object)replacement);
		}
		return null;
	}

	[System.Security.SecuritySafeCritical]
	internal static int ConvertStringToInt<T0>(T0 text, char keyA, char keyB) where T0 : class
	{
		// The XOR selects the operation: 21 parses the text as an integer, 22 returns its length,
		// and any other value returns 9 without reading the text.
		switch (keyA ^ keyB)
		{
		case 21:
			// Convert.ToInt32 throws FormatException on non-numeric text and returns 0 for a null
			// string.
			return Convert.ToInt32((string)(object)text);
		case 22:
			return ((string)(object)text).Length;
		default:
			return 9;
		}
	}

	[System.Security.SecuritySafeCritical]
	internal static Assembly GetAssemblyOf<T0>(T0 type, char keyA, int keyB) where T0 : Type
	{
		if ((keyA ^ keyB) == 44)
		{
			return Assembly.GetAssembly(type);
		}
		return null;
	}

	[System.Security.SecuritySafeCritical]
	internal static string SubstringFrom<T0>(T0 text, int startIndex, int keyA, char keyB) where T0 : class
	{
		if ((keyA ^ keyB) == 42)
		{
			return ((string)(object)text).Substring(startIndex);
		}
		return null;
	}

	[System.Security.SecuritySafeCritical]
	internal static string SubstringRange<T0>(T0 text, int startIndex, int length, short keyA, short keyB) where T0 : class
	{
		if ((keyB ^ keyA) == 65)
		{
			return ((string)(object)text).Substring(startIndex, length);
		}
		return null;
	}

	[System.Security.SecuritySafeCritical]
	internal static bool CompareStrings<T0, T1>(T0 first, T1 second, int keyA, short keyB) where T0 : class where T1 : class
	{
		switch (keyB ^ keyA)
		{
		case 43:
			// Both operands are cast to string first, so the string operator compares contents
			// rather than references.
			return (string)(object)first == (string)(object)second;
		case 44:
			return (string)(object)first != (string)(object)second;
		default:
			// A closed gate reports the strings as equal.
			return true;
		}
	}

	[System.Security.SecuritySafeCritical]
	internal static string GetFullPath<T0>(T0 info, char keyA, int keyB) where T0 : FileSystemInfo
	{
		if ((keyA ^ keyB) == 8)
		{
			return info.FullName;
		}
		return null;
	}

	[System.Security.SecuritySafeCritical]
	internal static PropertyItem[] GetImageProperties<T0>(T0 image, int keyA, int keyB) where T0 : System.Drawing.Image
	{
		if ((keyA ^ keyB) == 49)
		{
			return image.PropertyItems;
		}
		return null;
	}

	[System.Security.SecuritySafeCritical]
	internal static void WriteFormattedLine<T0>(T0 format, object[] args, char keyA, short keyB) where T0 : class
	{
		if ((keyA ^ keyB) == 23)
		{
			Console.WriteLine((string)(object)format, args);
		}
	}

	[System.Security.SecuritySafeCritical]
	internal static float GetSizeComponent(ref SizeF size, int keyA, short keyB)
	{
		// XOR 96 returns the width and 97 returns the height. Any other value yields a fixed
		// number, so the size is never read.
		switch (keyB ^ keyA)
		{
		case 96:
			return size.Width;
		case 97:
			return size.Height;
		default:
			return 0.357727f;
		}
	}

	internal sealed class RasterOperations
	{
		[System.Security.SecuritySafeCritical]
		internal static string[] SplitWithRegex<T0, T1>(T0 regex, T1 input, int count, int keyA, int keyB) where T0 : Regex where T1 : class
		{
			if ((keyA ^ keyB) == 109)
			{
				// Regex.Split returns at most count pieces, and the last piece holds the unsplit
				// remainder.
				return regex.Split((string)(object)input, count);
			}
			return null;
		}

		[System.Security.SecuritySafeCritical]
		internal static bool CheckDirectoryExists<T0>(T0 path, int keyA, short keyB) where T0 : class
		{
			// XOR 114 tests whether the directory exists. XOR 115 passes the same string to
			// PdfRasterizer.AddLicense instead and returns that call's result.
			switch (keyA ^ keyB)
			{
			case 114:
				return Directory.Exists((string)(object)path);
			case 115:
				return PdfRasterizer.AddLicense((string)(object)path);
			default:
				return false;
			}
		}

		[System.Security.SecuritySafeCritical]
		internal static string GetDictionaryValue<T0, T1>(T0 dictionary, T1 key, char keyA, char keyB) where T0 : StringDictionary where T1 : class
		{
			if ((keyB ^ keyA) == 41)
			{
				// The StringDictionary indexer returns null for an absent key, which matches the
				// closed-gate result.
				return dictionary[(string)(object)key];
			}
			return null;
		}

		[System.Security.SecuritySafeCritical]
		internal static Guid CreateGuid(int keyA, char keyB)
		{
			if ((keyB ^ keyA) == 8)
			{
				return Guid.NewGuid();
			}
			return Guid.Empty;
		}

		[System.Security.SecuritySafeCritical]
		internal static void AppendToRasterizer<T0, T1>(T1 rasterizer, T0 filePath, int startPage, int pageCount, char keyA, char keyB) where T0 : class where T1 : PdfRasterizer
		{
			if ((keyB ^ keyA) == 54)
			{
				// This forwards the page range to AppendPdf, starting at startPage and spanning
				// pageCount pages.
				rasterizer.AppendPdf((string)(object)filePath, startPage, pageCount);
			}
		}

		[System.Security.SecuritySafeCritical]
		internal static void AppendInputPdf<T0, T1>(T1 rasterizer, T0 inputPdf, int keyA, short keyB) where T0 : InputPdf where T1 : PdfRasterizer
		{
			if ((keyA ^ keyB) == 26)
			{
				rasterizer.AppendPdf(inputPdf);
			}
		}

		[System.Security.SecuritySafeCritical]
		internal static System.Drawing.Image LoadImageFromFile<T0>(T0 fileName, char keyA, char keyB) where T0 : class
		{
			if ((keyA ^ keyB) == 33)
			{
				// Image.FromFile keeps the file open until the image is disposed, which
				// DisposeImage does when its own gate matches.
				return System.Drawing.Image.FromFile((string)(object)fileName);
			}
			return null;
		}

		[System.Security.SecuritySafeCritical]
		internal static int[] GetPropertyIds<T0>(T0 image, char keyA, short keyB) where T0 : System.Drawing.Image
		{
			if ((keyA ^ keyB) == 111)
			{
				return image.PropertyIdList;
			}
			return null;
		}

		[System.Security.SecuritySafeCritical]
		internal static void DisposeImage<T0>(T0 image, short keyA, short keyB) where T0 : System.Drawing.Image
		{
			if ((keyB ^ keyA) == 71)
			{
				image.Dispose();
			}
		}

		[System.Security.SecuritySafeCritical]
		internal static string ConcatenateObjects(object[] values, short keyA, int keyB)
		{
			if ((keyA ^ keyB) == 39)
			{
				return string.Concat(values);
			}
			return null;
		}

		[System.Security.SecuritySafeCritical]
		internal static bool TryRenderPage<T0, T1>(T1 generator, int pageNumber, T0 outputPath, char keyA, short keyB) where T0 : class where T1 : Welsavex.PdfToImageDynamicRasterizer.Generator
		{
			if ((keyA ^ keyB) == 34)
			{
				// A closed gate returns true, which reports success even though no page image was
				// created.
				return generator.CreatePageImage(pageNumber, (string)(object)outputPath);
			}
			return true;
		}

		[System.Security.SecuritySafeCritical]
		internal static object CloneImage<T0>(T0 image, char keyA, char keyB) where T0 : System.Drawing.Image
		{
			if ((keyB ^ keyA) == 91)
			{
				// Clone returns object, so the caller must cast the result back to an image type.
				return image.Clone();
			}
			return null;
		}

		[System.Security.SecuritySafeCritical]
		internal static void ExitProcess(int exitCode, int keyA, short keyB)
		{
			if ((keyA ^ keyB) == 64)
			{
				// Environment.Exit ends the process, so the method does not return when the keys
				// match.
				Environment.Exit(exitCode);
			}
		}

		[System.Security.SecuritySafeCritical]
		internal static void SaveImageToFile<T0, T1>(T1 image, T0 fileName, int keyA, char keyB) where T0 : class where T1 : System.Drawing.Image
		{
			if ((keyA ^ keyB) == 49)
			{
				image.Save((string)(object)fileName);
			}
		}
	}

	[StructLayout(LayoutKind.Auto)]
	internal struct OptionsHolder
	{
		/// <summary>
		/// In a default instance of the struct, Options is null until it is assigned.
		/// </summary>
		internal StringDictionary Options;
	}
}
