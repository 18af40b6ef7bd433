using System;
using org.apache.pdfbox.cos;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.graphics.color;

namespace CommandLine.Utility
{
    /// <summary>
    /// The PDF/A tool's wrappers beside the command line parser. Each acts only when its two last
    /// arguments XOR to its own selector, as PDFJunction's wrappers do.
    /// </summary>
    public partial class Arguments
    {
        internal static void WriteMessage<T0, T1>(T1 format, T0 argument, int key1, int key2) where T1 : class
        {
            if ((key1 ^ key2) - 2 != 0)
                return;
            Console.WriteLine(format as string, argument);
        }

        /// <summary>Selector 63 tests for an empty string, 64 for a blank one.</summary>
        internal static bool IsEmptyOrBlank<T0>(T0 text, int key1, int key2) where T0 : class
        {
            switch (key1 ^ key2)
            {
                case 63:
                    return string.IsNullOrEmpty(text as string);
                case 64:
                    return string.IsNullOrWhiteSpace(text as string);
                default:
                    return false;
            }
        }

        internal sealed class FileHelpers
        {
            /// <summary>Writes a message line, as its twin in PDFJunction does at the same places.</summary>
            internal static void WriteLine<T0>(T0 message, int key1, int key2) where T0 : class
            {
                if ((key1 ^ key2) - 12 != 0)
                    return;
                Console.WriteLine(message as string);
            }

            internal static string ToLowerText<T0>(T0 text, char key1, char key2) where T0 : class
            {
                if ((key1 ^ key2) - 52 != 0)
                    return null;
                return (text as string).ToLower();
            }

            internal sealed class DictionaryHelpers
            {
                /// <summary>The document being converted, its work file and the output file.</summary>
                internal sealed class DocumentHolder
                {
                    internal string SourceFile;
                    internal string OutputFile;
                    internal PDDocument pdDoc;
                }

                /// <summary>Selector 87 sets the author, 88 the producer, 89 the keywords.</summary>
                internal static void SetDocumentInfoField<T0, T1>(T0 information, T1 value, int key1, int key2) where T0 : PDDocumentInformation where T1 : class
                {
                    switch (key1 ^ key2)
                    {
                        case 87:
                            information.setAuthor(value as string);
                            break;
                        case 88:
                            information.setProducer(value as string);
                            break;
                        case 89:
                            information.setKeywords(value as string);
                            break;
                    }
                }

                internal static COSBase GetStreamFilters<T0>(T0 stream, char key1, char key2) where T0 : COSStream
                {
                    if ((key1 ^ key2) - 21 != 0)
                        return null;
                    return stream.getFilters();
                }

                internal sealed class ParsingHelpers
                {
                    /// <summary>Selector 30 sets the info, 31 the output condition, 32 its identifier, 33 the registry name.</summary>
                    internal static void SetOutputIntentInfo<T0, T1>(T0 intent, T1 value, int key1, char key2) where T0 : PDOutputIntent where T1 : class
                    {
                        switch (key1 ^ key2)
                        {
                            case 30:
                                intent.setInfo(value as string);
                                break;
                            case 31:
                                intent.setOutputCondition(value as string);
                                break;
                            case 32:
                                intent.setOutputConditionIdentifier(value as string);
                                break;
                            case 33:
                                intent.setRegistryName(value as string);
                                break;
                        }
                    }
                }
            }
        }
    }
}
