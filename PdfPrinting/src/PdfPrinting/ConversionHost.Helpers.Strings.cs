/*
 * Nested helper classes wrap file, string, configuration, WMI and type-creation calls, and a set
 * of host methods joins or compares two texts. The DecodeString variants return null for any
 * arguments. EvaluateStringFlag, DeleteFileOrLog and GetPathPart choose their action from the raw
 * XOR of their two keys, with no offset subtracted. All the other wrappers ignore their key
 * arguments and simply pass the call through. GetDescription adds "-bit" to the word size reported
 * by DocumentHelpers.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Management;

namespace PdfPrinting
{
    internal sealed partial class ConversionHost
    {
        internal sealed partial class Helpers
        {
            /// <summary>The tool's hidden strings; they are not decoded here.</summary>
            internal static string DecodeString(Type type, int index, int salt)
            {
                // The result is null for any type, index and salt.
                return null;
            }

            /// <summary>The tool's second table of hidden strings; not decoded here.</summary>
            internal static string DecodeStringFromAlt(int salt, char key, int index)
            {
                // The result is null for any salt, key and index.
                return null;
            }

            /// <summary>Selector 41 tests whether the file exists, 42 reads the text as a boolean.</summary>
            internal static bool EvaluateStringFlag<T0>(T0 text, int key1, int key2) where T0 : class
            {
                // For example, key1 40 with key2 1 gives 41, so the method checks whether the file
                // exists. For 42, Convert.ToBoolean accepts "True" or "false" in any letter case,
                // treats null as false and throws on other text.
                switch (key1 ^ key2)
                {
                    case 41:
                        return File.Exists(text as string);
                    case 42:
                        return Convert.ToBoolean(text as string);
                    default:
                        return false;
                }
            }

            /// <summary>Selector 20 writes the text as a progress line, 21 deletes the file it names.</summary>
            internal static void DeleteFileOrLog<T0>(T0 text, int key1, int key2) where T0 : class
            {
                // For example, key1 16 with key2 4 gives 20, so the text is written as a line. An
                // XOR of 21 deletes the file, and File.Delete does not throw when the file is
                // missing.
                switch (key1 ^ key2)
                {
                    case 20:
                        Console.WriteLine(text as string);
                        break;
                    case 21:
                        File.Delete(text as string);
                        break;
                }
            }

            internal static Type GetTypeFromClsid(Guid classId, char key1, int key2)
            {
                return Type.GetTypeFromCLSID(classId);
            }

            internal static bool CheckIs64BitOs(int key1, int key2)
            {
                // Reports the operating system's word size, so it can be true even inside a 32-bit
                // process.
                return Environment.Is64BitOperatingSystem;
            }

            internal static ManagementObjectCollection SearchManagementObjects<T0>(T0 searcher, char key1, char key2) where T0 : ManagementObjectSearcher
            {
                // Runs the searcher's WMI query and returns the matching objects.
                return searcher.Get();
            }

            internal static IEnumerator GetManagementEnumerator<T0>(T0 collection, char key1, int key2) where T0 : ManagementObjectCollection
            {
                return collection.GetEnumerator();
            }

            internal static object GetManagementProperty<T0, T1>(T1 managementObject, T0 name, char key1, int key2) where T0 : class where T1 : ManagementBaseObject
            {
                return managementObject[name as string];
            }

            internal sealed partial class DocumentOperations
            {
                internal static string GetDirectory<T0>(T0 path, int key1, int key2) where T0 : class
                {
                    // Path.GetDirectoryName returns null for a root path such as "C:\".
                    return Path.GetDirectoryName(path as string);
                }

                internal static TextReader OpenText<T0>(FileInfo file, int key1, char key2)
                {
                    return file.OpenText();
                }

                internal static string SubstringFrom<T0>(T0 text, int startIndex, char key1, int key2) where T0 : class
                {
                    // A startIndex equal to the text's length gives an empty string.
                    return (text as string).Substring(startIndex);
                }
            }

            internal sealed class Helpers2
            {
                /// <summary>The font object a PDF/A font entry holds, kept in place by value.</summary>
                internal struct FontHolder
                {
                    /// <summary>
                    /// Because FontHolder is a struct, each copy carries its own Font field.
                    /// Assigning Font in one copy leaves the other copies unchanged.
                    /// </summary>
                    internal object Font;
                }

                /// <summary>The tool's third table of hidden strings; not decoded here.</summary>
                internal static string DecodeString(int index, char key, Type type, int salt)
                {
                    return null;
                }

                internal static NameValueCollection GetAppSettings(char key1, char key2)
                {
                    // Unlike Bookmark.GetAppSettings, this version has no key check and always
                    // returns the settings.
                    return ConfigurationManager.AppSettings;
                }

                internal static object CreateInstance<T0>(T0 type, int key1, char key2) where T0 : Type
                {
                    // Activator.CreateInstance needs a public parameterless constructor on the
                    // type.
                    return Activator.CreateInstance(type);
                }

                internal static string GetFullName<T0>(T0 info, char key1, int key2) where T0 : FileSystemInfo
                {
                    return info.FullName;
                }

                /// <summary>Selector 83 gives the file's name, 84 its extension.</summary>
                internal static string GetPathPart<T0>(T0 info, char key1, int key2) where T0 : FileSystemInfo
                {
                    // For example, key1 80 with key2 3 gives 83, so the name is returned.
                    // Extension includes the leading dot, such as ".pdf".
                    switch (key1 ^ key2)
                    {
                        case 83:
                            return info.Name;
                        case 84:
                            return info.Extension;
                        default:
                            return null;
                    }
                }

                internal static FileInfo[] FindFiles<T0, T1>(DirectoryInfo directory, T0 searchPattern, int key1, int key2) where T0 : class
                {
                    // Searches only this folder, not its subfolders.
                    return directory.GetFiles(searchPattern as string);
                }

                internal static string ToText<T0>(T0 value, int key1, int key2)
                {
                    return value.ToString();
                }

                internal static string ConcatArguments<T0, T1, T2, T3>(T0 first, T1 second, T2 third, T3 fourth, int key1, char key2) where T0 : class where T1 : class where T2 : class where T3 : class
                {
                    // Non-string or null arguments are treated as empty by string.Concat.
                    return string.Concat(first as string, second as string, third as string, fourth as string);
                }

                internal static void CloseReader<T0>(T0 reader, char key1, int key2) where T0 : TextReader
                {
                    reader.Close();
                }
            }
        }

        /// <summary>The host's description: the word size of its operating system.</summary>
        internal string GetDescription()
        {
            // Whatever GetWordSize returns is followed by "-bit".
            return new DocumentHelpers().GetWordSize() + "-bit";
        }

        /// <summary>
        /// The keys are ignored here. ConcatStrings, AppendText and ConcatText all return the two
        /// texts joined, with a non-string argument treated as empty.
        /// </summary>
        internal static string ConcatStrings<T0, T1>(T0 first, T1 second, int key1, int key2) where T0 : class where T1 : class
        {
            return string.Concat(first as string, second as string);
        }

        internal static string AppendText<T0, T1>(T0 first, T1 second, int key1, int key2) where T0 : class where T1 : class
        {
            return string.Concat(first as string, second as string);
        }

        internal static string ConcatText<T0, T1>(T0 first, T1 second, int key1, int key2) where T0 : class where T1 : class
        {
            return string.Concat(first as string, second as string);
        }

        internal static bool TextEquals<T0, T1>(T0 first, T1 second, char key1, int key2) where T0 : class where T1 : class
        {
            // Compares string values, so two nulls count as equal, and a non-string argument
            // counts as null.
            return (first as string) == (second as string);
        }
    }
}
