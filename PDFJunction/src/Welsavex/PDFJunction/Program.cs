/*
 * Splits, merges, stamps and reports on PDF files with iTextSharp, sharing all settings and
 * working state through static fields filled from options before any work starts. ParseRanges can
 * derive the range arrays from a document's outline. ProcessDocument then cuts the source into
 * numbered parts, and SplitFiles instead joins every input into one output with a bookmark per
 * input. Both open output through CopyRangePages, which applies metadata and encryption before
 * opening the document. StampFile overlays text on an existing file, and WriteInfoFile writes a
 * text report about the source. Fatal failures end the process with a distinct exit code per
 * method.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.util;

using CommandLine.Utility;
using PdfBridge;


using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Welsavex.PDFJunction
{
    public partial class Program
    {
        /// <summary>
        /// Text placed between two decoded strings in the banner that PrintBannerAndCheck writes.
        /// </summary>
        internal static string StatusMessage;
        internal static string OutputFolder;
        internal static bool IsBatchMode;
        internal static bool SplitByPage;
        internal static bool AddBookmarks;
        internal static bool IsRunning;
        /// <summary>
        /// When true, ReadPdfInfo copies the source's info fields into the Doc* fields, and
        /// CopyRangePages writes them into each output document.
        /// </summary>
        internal static bool KeepOriginal;
        internal static bool VerboseErrors;
        /// <summary>
        /// Lets CopyRangePages create a missing output folder; when false, a missing folder ends
        /// the run with code 1024.
        /// </summary>
        internal static bool CreateOutputFolder;
        internal static bool HasPassword;
        /// <summary>
        /// When true, an existing output file is deleted or replaced instead of ending the run with
        /// code 1023.
        /// </summary>
        internal static bool OverwriteOutput;
        internal static bool ShowHelp;
        /// <summary>
        /// Opens protected sources. Readers receive it as encoded bytes unless CheckStringOrPath
        /// reports true for it.
        /// </summary>
        internal static string UserPassword;
        internal static string OwnerPassword;
        internal static string OutputDirectory;
        /// <summary>
        /// Zero means each range is taken once. A positive value repeats every range, shifted by
        /// this many pages each time, until the page count is passed.
        /// </summary>
        internal static int PageStep;
        internal static string PdfVersion;
        internal static string Creator;
        internal static string BookmarkData;
        /// <summary>
        /// Any non-null value makes CopyRangePages and StampFile encrypt their output with the byte
        /// passwords and Permissions below.
        /// </summary>
        internal static string EncryptionOption;
        internal static string Language;
        /// <summary>
        /// RangeStarts, RangeEnds, RangeSteps and BookmarkTitles are parallel arrays indexed by
        /// range. An end of 0 means the start page alone, and -1 means through the last page.
        /// </summary>
        internal static int[] RangeStarts;
        internal static int[] RangeEnds;
        internal static int[] RangeSteps;
        internal static string[] BookmarkTitles;
        internal static string OutputFilePath;
        internal static string SourceFilePath;
        internal static string[] InputFiles;
        internal static string ExtraAuthor;
        internal static string ExtraVersion;
        internal static string DocVersion;
        internal static string DocTitle;
        internal static string DocAuthor;
        internal static string DocSubject;
        internal static string DocKeywords;
        internal static string DocCreator;
        internal static string ExtraCreatorTag;
        internal static string ExtraProducer;
        internal static string ExtraSubject;
        internal static string ExtraKeywords;
        internal static string ExtraTitle;
        internal static string PdfAuthor;
        internal static string PdfCreator;

        //Encryption details
        internal static int PermissionFlags;
        /// <summary>
        /// Passed with the password bytes and Permissions to both PdfCopy.SetEncryption and the
        /// stamper encryption call.
        /// </summary>
        internal static bool Use128BitEncryption;
        internal static byte[] UserPasswordBytes;
        internal static byte[] OwnerPasswordBytes;
        internal static int Permissions;

        #region iText main
        /// <summary>
        /// Created by CopyRangePages around OutputDocument, and shared with the appends that follow
        /// so that every range lands in the same open output.
        /// </summary>
        internal static PdfCopy OutputCopier;
        internal static Document OutputDocument;
        internal static ArrayList PageInfoList;
        /// <summary>
        /// Pages appended so far. SplitFiles places each input's bookmark one page past this value.
        /// </summary>
        internal static int PageCounter;
        internal static bool AllowOverwrite;
        internal static int TotalPages;
        internal static Arguments CommandArguments;
        /// <summary>
        /// Outline nodes built by SerializeBookmarks from Bookmarks. The list must exist before
        /// that call.
        /// </summary>
        internal static ArrayList BookmarkNodes;
        internal static List<Bookmark> Bookmarks;
        #endregion

        /// <summary>
        /// CodeBase is a file URI, so its path is unescaped before the directory is taken. For
        /// example, "%20" in the path becomes a space, and Path.GetDirectoryName can then work on a
        /// real file path.
        /// </summary>
        internal static string GetAppDirectory()
        {
            string asm = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder path = new UriBuilder(asm);
            string pth = Uri.UnescapeDataString(path.Path);
            return Path.GetDirectoryName(pth);
        }

        /// <summary>
        /// An application-setting value is read first, and a command-line argument with the same
        /// key replaces it. The result is null when neither has the key. Any exception ends the
        /// process with code 1001 instead of returning.
        /// </summary>
        private static string GetOptionValue(string str)
        {
            string value = null;
            try
            {
                // The lookup is made twice: once to test that the key is present and once to fetch
                // its value.
                if (DocumentBridge.PdfBridgeHelpers.GetNameValueItem<string, NameValueCollection>(Bookmark.GetAppSettings(131, '\u0092'), str, 'ǹ', 461) != null)
                    value = DocumentBridge.PdfBridgeHelpers.GetNameValueItem<string, NameValueCollection>(Bookmark.GetAppSettings(298, 'Ļ'), str, 'ˢ', 726);
                // This runs after the settings lookup, so a command-line value takes priority over
                // a configured one.
                if (CommandArguments[str] != null)
                    value = CommandArguments[str];
            }
            catch (Exception)
            {
                Environment.Exit(1001);
            }
            return value;
        }

        /// <summary>
        /// Cuts SourceFilePath into parts from the range arrays, numbering the parts from 1 in the
        /// order they are produced. It changes RangeEnds in place, so 0 and -1 become real page
        /// numbers for later readers of the arrays. Any failure ends the process with code 1011.
        /// </summary>
        internal static void ProcessDocument()
        {
            PdfReader reader = null;
            try
            {
                // When CheckStringOrPath reports false for UserPassword, the password is encoded
                // and given to the reader. Otherwise the file opens without a password.
                if (!PdfBridge2.CheckStringOrPath<string>(UserPassword, 856, '\u035A'))
                {
                    reader = new PdfReader(SourceFilePath, PdfBridge2.GetEncodedBytes<string, Encoding>(DocumentBridge.GetTextEncoding(148, 'Á'), UserPassword, 'Ë', 176));
                }
                else
                {
                    reader = new PdfReader(SourceFilePath);
                }

                // This value bounds every range as the source's page count. Ends beyond it are
                // clipped, and stepped starts beyond it are skipped.
                int pageCount = DocumentBridge.GetPdfReaderInfo<PdfReader>(reader, 549, 548);
                int partIndex = 0;
                if (KeepOriginal == true)
                {
                    // This must run before the first CopyRangePages, which reads the Doc* fields
                    // when KeepOriginal is set.
                    ReadPdfInfo(reader);
                }

                for (int r = 0; r < RangeStarts.Length; r++)
                {
                    if (PageStep == 0)
                    {
                        // An end of 0 selects just the start page. For example, start 4 with end 0
                        // becomes pages 4 to 4.
                        if (RangeEnds[r] == 0)
                            RangeEnds[r] = RangeStarts[r];
                        // An end of -1, or one past the last page, is clipped. With 10 pages,
                        // range 7 to -1 becomes 7 to 10.
                        if (RangeEnds[r] == -1 || RangeEnds[r] > pageCount)
                            RangeEnds[r] = pageCount;
                        partIndex++;
                        CopyRangePages(reader, partIndex, RangeStarts[r], RangeEnds[r], RangeSteps[r]);
                    }
                    else
                    {
                        // Each pass shifts the range by offset. For example, range 1 to 2 with
                        // PageStep 2 on 5 pages gives offsets 0, 2 and 4, so the parts are pages
                        // 1–2, 3–4 and 5–5, with end 6 clipped to 5.
                        for (int offset = 0; offset < pageCount; offset += PageStep)
                        {
                            int start = RangeStarts[r] + offset;
                            int end = RangeEnds[r] + offset;
                            // Shifted starts past the last page produce no part and use no part
                            // number, so part numbers stay consecutive.
                            if (start > pageCount)
                                continue;
                            if (end > pageCount)
                                end = pageCount;
                            partIndex++;
                            CopyRangePages(reader, partIndex, start, end, RangeSteps[r]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                if (VerboseErrors == true)
                {
                    Console.WriteLine(ex.ToString());
                    Console.Write(ex.StackTrace);
                }
                Environment.Exit(1011);
            }
        }

        /// <summary>
        /// Builds one range per distinct bookmarked page in the source outline, titled from the
        /// bookmark. The first range always starts at page 1, and the last runs to the end. When
        /// there is no outline, or no bookmark carries a page, it sets a single whole-document
        /// range, clears IsRunning and returns. Any failure ends the process with code 1013.
        /// </summary>
        internal static void ParseRanges()
        {
            PdfReader reader = null;
            ArrayList outline = null;
            int count = 0;
            int lastPage = 0;
            try
            {
                if (!PdfBridge2.CheckStringOrPath<string>(UserPassword, 936, 'Ϊ'))
                {
                    reader = new PdfReader(SourceFilePath, PdfBridge2.GetEncodedBytes<string, Encoding>(DocumentBridge.GetTextEncoding(79, '\u001A'), UserPassword, '\u033B', 832));
                }
                else
                {
                    reader = new PdfReader(SourceFilePath);
                }

                // A null result means the document has no outline. In that case the single range 1
                // to -1 is used instead.
                outline = DocumentBridge.GetBookmarks<PdfReader>(reader, 308, 358);
                if (outline == null)
                {
                    Arguments.WriteMessage<string>(Bookmark.DecodeString(typeof(Arguments), 395921309, 7), 734, 711);
                    // A whole-document fallback: one range from page 1 to -1, which means through
                    // the last page, with step 1.
                    RangeStarts = new int[1];
                    RangeStarts[0] = 1;
                    RangeEnds = new int[1];
                    RangeEnds[0] = -1;
                    RangeSteps = new int[1];
                    RangeSteps[0] = 1;
                    BookmarkTitles = new string[1];
                    BookmarkTitles[0] = DocumentBridge.ConcatenateStrings<string, string>(Bookmark.DecodeString(typeof(PDFAFontsEmbedded), 395921016, 6), ExtraVersion, 'Ĭ', 'ć');
                    // Cleared on both fallback paths only. A normal run through the outline leaves
                    // IsRunning unchanged.
                    IsRunning = false;
                    return;
                }

                HashSet<int> countedPages = new HashSet<int>();
                foreach (object entry in outline)
                {
                    Hashtable item = (Hashtable)entry;
                    if (DocumentBridge.GetHashtableValue<Hashtable, object>(item, Bookmark.DecodeString(typeof(Program), 395921001, 4), 'ȩ', 551) != null)
                    {
                        // The page number is read from the first token of this entry's value.
                        StringTokenizer tokens = new StringTokenizer((string)DocumentBridge.GetHashtableValue<Hashtable, object>(item, Bookmark.DecodeString(typeof(PdfaConverter), 395921007, 2), 'Ƥ', 426));
                        int page = PdfBridge2.ToIntValue<string>(DocumentBridge.NextTokenString<StringTokenizer>(tokens, 178, 'Ë'), 'Í', '\u00AD');
                        // This first pass only counts distinct pages so the range arrays can be
                        // sized, in whatever order the outline lists them; the sorted second pass
                        // is what actually groups them.
                        if (countedPages.Add(page))
                        {
                            count++;
                        }
                    }
                }

                // The outline exists, but none of its entries yielded a page, so the same
                // whole-document fallback is used.
                if (count == 0)
                {
                    Arguments.WriteMessage<string>(Bookmark.DecodeString(typeof(PdfBridge.MessageCatalog), 395920992, 6), 392, 401);
                    RangeStarts = new int[1];
                    RangeStarts[0] = 1;
                    RangeEnds = new int[1];
                    RangeEnds[0] = -1;
                    RangeSteps = new int[1];
                    RangeSteps[0] = 1;
                    BookmarkTitles = new string[1];
                    BookmarkTitles[0] = DocumentBridge.ConcatenateStrings<string, string>(Bookmark.DecodeString(typeof(DocumentBridge), 395921022, 0), ExtraVersion, 'ɗ', 'ɼ');
                    IsRunning = false;
                    return;
                }

                // Sized by the number of distinct pages, which matches the number of ranges the
                // sorted pass opens.
                RangeStarts = new int[count];
                RangeEnds = new int[count];
                RangeSteps = new int[count];
                BookmarkTitles = new string[count];

                count = 0;
                lastPage = 0;
                int total = DocumentBridge.ToObjectArray<ArrayList>(outline, 792, 885).Length;
                // Each row holds an outline index and its page, so the outline can be visited in
                // page order without reordering the list itself.
                int[][] order = (int[][])DocumentBridge.CreateJaggedArray(total, 2);
                for (int i = 0; i < total; i++)
                {
                    // Entries without a page keep -2. They sort first and are skipped again in the
                    // pass below.
                    int page = -2;
                    Hashtable item = (Hashtable)DocumentBridge.ToObjectArray<ArrayList>(outline, 206, 163)[i];
                    if (DocumentBridge.GetHashtableValue<Hashtable, object>(item, Bookmark.DecodeString(typeof(PdfaConverter.FontNameMatcher), 395921004, 1), 'ˢ', 748) != null)
                    {
                        StringTokenizer tokens = new StringTokenizer((string)DocumentBridge.GetHashtableValue<Hashtable, object>(item, Bookmark.DecodeString(typeof(LicenseManager), 395920997, 8), 'ʲ', 700));
                        page = PdfBridge2.ToIntValue<string>(DocumentBridge.NextTokenString<StringTokenizer>(tokens, 19, 'j'), '.', 'N');
                    }
                    order[i][1] = page;
                    order[i][0] = i;
                }

                // Array.Sort is not stable. When two bookmarks share a page, which one supplies
                // the title does not depend on their outline order.
                Array.Sort(order, new RangeComparer());

                for (int i = 0; i < total; i++)
                {
                    Hashtable item = (Hashtable)DocumentBridge.ToObjectArray<ArrayList>(outline, 385, 492)[order[i][0]];
                    if (DocumentBridge.GetHashtableValue<Hashtable, object>(item, Bookmark.DecodeString(typeof(PDFAFontsEmbedded), 395921005, 0), 'ĭ', 291) != null)
                    {
                        StringTokenizer tokens = new StringTokenizer((string)DocumentBridge.GetHashtableValue<Hashtable, object>(item, Bookmark.DecodeString(typeof(Bookmark), 395921002, 7), '\u0092', 156));
                        int page = PdfBridge2.ToIntValue<string>(DocumentBridge.NextTokenString<StringTokenizer>(tokens, 627, 'Ȋ'), '\u0336', '\u0356');
                        // Only the first bookmark on each page opens a range. Later ones on the
                        // same page are passed over.
                        if (lastPage != page)
                        {
                            RangeSteps[count] = 1;
                            if (count != 0)
                            {
                                // The new range closes the previous one just before its own page.
                                // With sorted pages 1, 5 and 9 this gives ranges 1–4, 5–8 and
                                // 9–end.
                                RangeEnds[count - 1] = page - 1;
                                RangeStarts[count] = page;
                            }
                            else
                            {
                                // The first range starts at page 1 whatever page its bookmark
                                // points to. With a first bookmark on page 3, pages 1 and 2 join
                                // that first range.
                                RangeStarts[count] = 1;
                            }
                            BookmarkTitles[count] = (string)DocumentBridge.GetHashtableValue<Hashtable, object>(item, Bookmark.DecodeString(typeof(PdfaConverter.FontNameMatcher), 395920956, 1), 'Ψ', 934);
                            // Each of the characters Windows disallows in file names, / \ * : ? "
                            // < > |, is replaced with a space.
                            BookmarkTitles[count] = BookmarkTitles[count].Replace('/', ' ');
                            BookmarkTitles[count] = BookmarkTitles[count].Replace('\\', ' ');
                            BookmarkTitles[count] = BookmarkTitles[count].Replace('*', ' ');
                            BookmarkTitles[count] = BookmarkTitles[count].Replace(':', ' ');
                            BookmarkTitles[count] = BookmarkTitles[count].Replace('?', ' ');
                            BookmarkTitles[count] = BookmarkTitles[count].Replace('"', ' ');
                            BookmarkTitles[count] = BookmarkTitles[count].Replace('<', ' ');
                            BookmarkTitles[count] = BookmarkTitles[count].Replace('>', ' ');
                            BookmarkTitles[count] = BookmarkTitles[count].Replace('|', ' ');
                            count++;
                            lastPage = page;
                        }
                        if (count > 0)
                        {
                            // The newest range is marked to run to the end. The next distinct page
                            // overwrites this with page - 1, so only the final range keeps -1.
                            RangeEnds[count - 1] = -1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                if (VerboseErrors == true)
                {
                    Console.WriteLine(ex.ToString());
                    Console.Write(ex.StackTrace);
                }
                Environment.Exit(1013);
            }
        }

        /// <summary>
        /// Copies five info entries from the reader into the Doc* fields. Entries can come back
        /// null. CopyRangePages skips null fields, and WriteInfoFile substitutes defaults for them.
        /// </summary>
        internal static void ReadPdfInfo(PdfReader reader)
        {
            DocTitle = (string)DocumentBridge.GetHashtableValue<Hashtable, object>(Bookmark.GetReaderInfo<PdfReader>(reader, 594, 619), Bookmark.DecodeString(typeof(PdfBridge2), 395920956, 1), '\u0378', 886);
            DocAuthor = (string)DocumentBridge.GetHashtableValue<Hashtable, object>(Bookmark.GetReaderInfo<PdfReader>(reader, 1012, 973), Bookmark.DecodeString(typeof(LicenseManager), 395920951, 2), 'ƃ', 397);
            DocSubject = (string)DocumentBridge.GetHashtableValue<Hashtable, object>(Bookmark.GetReaderInfo<PdfReader>(reader, 662, 687), Bookmark.DecodeString(typeof(Program), 395920928, 3), 'ģ', 301);
            DocKeywords = (string)Bookmark.GetReaderInfo<PdfReader>(reader, 728, 737)[Bookmark.DecodeString(typeof(Bookmark), 395920926, 6)];
            DocCreator = (string)reader.Info[Bookmark.DecodeString(typeof(PdfBridge2), 395920917, 2)];
        }

        /// <summary>
        /// A new Regex is built from the pattern on every call, so an invalid pattern throws at
        /// this point.
        /// </summary>
        private static string ReplacePattern(string pattern, string replacement, string input)
        {
            Regex regex = new Regex(pattern);
            return Bookmark.ReplaceWithRegex<string, string, Regex>(regex, input, replacement, 583, 'ȏ');
        }

        /// <summary>
        /// When the value from ToIntValue on the text is below len, the text gets a prefix of len
        /// minus that value characters from a decoded constant. When it equals len, the text is
        /// returned as is. When it is above len, the text is cut to its first len characters.
        /// </summary>
        public static string toLZ(int i, int len)
        {
            string result;
            string text = Arguments.ConvertToString(i, 'Ǚ', 'Ǿ');
            if (PdfBridge2.ToIntValue<string>(text, '×', '\u0088') <= len)
            {
                if (PdfBridge2.ToIntValue<string>(text, 'Ǆ', 'ƛ') >= len)
                {
                    result = text;
                }
                else
                {
                    // Substring throws if the decoded constant is shorter than the prefix
                    // requested.
                    result = Bookmark.DecodeString(typeof(IsLicense50.IsLicenseMgr), 395919985, 6).Substring(0, len - PdfBridge2.ToIntValue<string>(text, 'ž', 'ġ')) + text;
                }
            }
            else
            {
                result = PdfBridge2.SubstringOf<string>(text, 0, len, '\u0311', 842);
            }
            return result;
        }

        /// <summary>
        /// Writes the banner around StatusMessage, prints the program directory when VerboseErrors
        /// is set, and then calls CheckLicense.
        /// </summary>
        internal static void PrintBannerAndCheck()
        {
            Arguments.WriteMessage<string>(DocumentBridge.PdfBridgeHelpers.ComposeThreeStrings<string, string, string>(Bookmark.DecodeString(typeof(Program), 395919656, 5), StatusMessage, Bookmark.DecodeString(typeof(DocumentBridge), 395919635, 6), 760, 'ʈ'), 974, 983);
            if (VerboseErrors == true)
            {
                Console.WriteLine(DocumentBridge.ConcatenateStrings<string, string>(Bookmark.DecodeString(typeof(Program.RangeComparer), 395919851, 2), GetAppDirectory(), 'ο', 'Δ'));
            }
            CheckLicense(true);
        }

        /// <summary>
        /// Reports true only when readLicence returns 0. Any other return gives false.
        /// </summary>
        internal static bool CheckLicense(bool auto)
        {
            if (new LicenseManager().readLicence() == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Splits BookmarkData into tokens and passes each through GetFileNamePart. Each result is
        /// compared with the decoded option names, and every match ORs one bit into
        /// PermissionFlags. Unknown tokens are ignored, repeats change nothing, and no bit is ever
        /// cleared here. For example, two tokens matching the 4 and 64 tests raise a zero value to
        /// 68.
        /// </summary>
        internal static void ParseOptions()
        {
            StringTokenizer tokens = new StringTokenizer(BookmarkData);
            while (tokens.HasMoreTokens())
            {
                string option = DocumentBridge.GetFileNamePart<string>(PdfBridge2.NextTokenValue<StringTokenizer, string>(tokens, Bookmark.DecodeString(typeof(PDFAFontsEmbedded), 395921096, 7), 509, 471), 20, 16);

                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(LicenseManager), 395919769, 3), 824, 769) == 0)
                    PermissionFlags = 1 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(IsLicense50.IsLicenseMgr), 395919750, 5), 625, 584) == 0)
                    PermissionFlags = 2 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(PdfBridge.MessageCatalog), 395919485, 8), 710, 767) == 0)
                    PermissionFlags = 4 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(PDFAFontsEmbedded), 395919441, 2), 305, 264) == 0)
                    PermissionFlags = 8 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(Bookmark), 395919422, 6), 45, 20) == 0)
                    PermissionFlags = 64 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(IsLicense50.IsLicenseMgr), 395919403, 5), 361, 336) == 0)
                    PermissionFlags = 128 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(IsLicense50.IIsLicenseMgr), 395919380, 4), 736, 729) == 0)
                    PermissionFlags = 256 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(PdfBridge2), 395919364, 0), 729, 736) == 0)
                    PermissionFlags = 512 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(IsLicense50.IIsLicenseMgr), 395919595, 4), 884, 845) == 0)
                    PermissionFlags = 4096 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(IsLicense50.IIsLicenseMgr), 395919576, 1), 447, 390) == 0)
                    PermissionFlags = 8192 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(PdfaConverter.FontNameMatcher), 395919555, 8), 88, 97) == 0)
                    PermissionFlags = 16384 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(Program.RangeComparer), 395919554, 6), 32, 25) == 0)
                    PermissionFlags = 32768 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(PdfBridge2), 395919538, 2), 522, 563) == 0)
                    PermissionFlags = 65536 | PermissionFlags;
                if (PdfBridge2.CompareStringValues<string, string>(option, Bookmark.DecodeString(typeof(LicenseManager), 395919521, 0), 538, 547) == 0)
                    PermissionFlags = 262144 | PermissionFlags;
                // These last two tests use an ordinal-insensitive String.CompareTo rather than
                // CompareStringValues, so they follow culture-aware comparison rules.
                if (option.CompareTo(Bookmark.DecodeString(typeof(Program), 395919489, 3)) == 0)
                    PermissionFlags = 524288 | PermissionFlags;
                if (option.CompareTo(Bookmark.DecodeString(typeof(PDFAFontsEmbedded), 395927394, 5)) == 0)
                    PermissionFlags = 1048576 | PermissionFlags;
            }
        }

        /// <summary>
        /// Visits depth first and yields each child's whole subtree before the directory itself, so
        /// the root comes out last. Recursion goes as deep as the folder nesting.
        /// </summary>
        private static IEnumerable<DirectoryInfo> EnumerateDirectories(DirectoryInfo root)
        {
            foreach (DirectoryInfo child in root.GetDirectories())
            {
                foreach (DirectoryInfo nested in EnumerateDirectories(child))
                    yield return nested;
            }
            yield return root;
        }

        /// <summary>
        /// Turns each entry of Bookmarks into a three-entry Hashtable: its title, a constant value,
        /// and its page number formatted through a decoded pattern. Each table is appended to
        /// BookmarkNodes. It is meant to run after SplitFiles has filled Bookmarks.
        /// </summary>
        internal static void SerializeBookmarks()
        {
            foreach (Bookmark bookmark in Bookmarks)
            {
                Hashtable node = new Hashtable();
                DocumentBridge.PdfBridgeHelpers.AddHashtableEntry<object, Hashtable, object>(node, Bookmark.DecodeString(typeof(PdfaConverter.FontNameChecker), 395920955, 6), bookmark.Title, '\u001C', 115);
                DocumentBridge.PdfBridgeHelpers.AddHashtableEntry<object, Hashtable, object>(node, Bookmark.DecodeString(typeof(LicenseManager), 395927242, 8), Bookmark.DecodeString(typeof(PdfBridge2), 395927226, 3), '˘', 695);
                DocumentBridge.PdfBridgeHelpers.AddHashtableEntry<object, Hashtable, object>(node, Bookmark.DecodeString(typeof(PDFAFontsEmbedded), 395920997, 8), DocumentBridge.PdfBridgeHelpers.FormatStrings<string, object>(Bookmark.DecodeString(typeof(IsLicense50.IsLicenseMgr), 395927222, 4), bookmark.PageNumber, 780, 893), 'ư', 479);
                PdfBridge2.AddToList<ArrayList, object>(BookmarkNodes, node, 509, 391);
            }
        }

        /// <summary>
        /// Joins every input file into the single output named by GetOutputFileName(0, 0). It adds
        /// one bookmark per input and applies the range arrays to each input's own page count. The
        /// output is opened once for the first range and only appended to after that. Any failure
        /// ends the process with code 1022.
        /// </summary>
        internal static void SplitFiles()
        {
            PdfReader reader = null;
            bool addBookmark = true;
            bool isLastFile = false;
            bool isFirstRange = true;
            try
            {
                for (int fileIndex = 0; fileIndex < InputFiles.Length; fileIndex++)
                {
                    if (fileIndex == 0)
                    {
                        // The output path is decided once, on the first input, and checked there
                        // against OverwriteOutput. An existing file stops the run with code 1023.
                        OutputFilePath = GetOutputFileName(0, 0);
                        FileInfo outputFile = new FileInfo(OutputFilePath);
                        if (OverwriteOutput == true)
                        {
                            PdfBridge2.DeleteFileSystemEntry<FileSystemInfo>(outputFile, '˂', 738);
                        }
                        else if (outputFile.Exists)
                        {
                            Console.Error.WriteLine(DocumentBridge.PdfBridgeHelpers.ComposeThreeStrings<string, string, string>(Bookmark.DecodeString(typeof(Program), 395920910, 3), OutputFilePath, Bookmark.DecodeString(typeof(PDFAFontsEmbedded), 395921142, 4), 437, 'ǅ'));
                            Bookmark.ExitProcess(1023, '(', 105);
                        }
                    }

                    // An input whose GetFileNamePart value matches the output's is skipped, so the
                    // output is never read as one of its own inputs.
                    if (PdfBridge2.CompareStringValues<string, string>(DocumentBridge.GetFileNamePart<string>(OutputFilePath, 412, 408), DocumentBridge.GetFileNamePart<string>(InputFiles[fileIndex], 319, 315), 103, 94) == 0)
                        continue;

                    Arguments.WriteMessage<string>(Bookmark.ConcatStrings<string, string, string, string>(Bookmark.DecodeString(typeof(PdfBridge.TextCatalog), 395927215, 7), InputFiles[fileIndex], Bookmark.DecodeString(typeof(IsLicense50.ELicenseStatus), 395927200, 5), OutputFilePath, 116, 72), 320, 345);

                    if (!PdfBridge2.CheckStringOrPath<string>(UserPassword, 154, '\u0098'))
                    {
                        reader = new PdfReader(InputFiles[fileIndex], PdfBridge2.GetEncodedBytes<string, Encoding>(DocumentBridge.GetTextEncoding(938, 'Ͽ'), UserPassword, 'l', 23));
                    }
                    else
                    {
                        reader = new PdfReader(InputFiles[fileIndex]);
                    }

                    // isLastFile is passed on to AppendRangePages so that the final append can
                    // finish the output. When the last input is the output itself, skipped above,
                    // the input before it is the last one appended.
                    if (fileIndex == InputFiles.Length - 1 || (fileIndex == InputFiles.Length - 2 && PdfBridge2.CompareStringValues<string, string>(DocumentBridge.GetFileNamePart<string>(OutputFilePath, 412, 408), DocumentBridge.GetFileNamePart<string>(InputFiles[fileIndex + 1], 319, 315), 103, 94) == 0))
                        isLastFile = true;

                    int pageCount = DocumentBridge.GetPdfReaderInfo<PdfReader>(reader, 616, 617);
                    // Each input gets a bookmark at the output page where its pages begin: one
                    // past the pages appended so far, so for inputs of 3 and 5 pages copied whole
                    // the bookmarks fall on pages 1 and 4.
                    Bookmark bookmark = new Bookmark();
                    // PageCounter is read here before any of this input's ranges are appended.
                    bookmark.PageNumber = PageCounter + 1;
                    bookmark.Title = DocumentBridge.GetFileNamePart<string>(InputFiles[fileIndex], 447, 440);
                    Bookmarks.Add(bookmark);

                    int end = 0;
                    int partIndex = 0;
                    if (KeepOriginal == true)
                    {
                        ReadPdfInfo(reader);
                    }

                    for (int r = 0; r < RangeStarts.Length; r++)
                    {
                        if (PageStep == 0)
                        {
                            // A local end is used instead of changing RangeEnds, so 0 and -1 are
                            // resolved again against each input's own page count. For example, end
                            // -1 with inputs of 3 and 5 pages gives ends 3 and then 5.
                            end = RangeEnds[r];
                            if (RangeEnds[r] == 0)
                                end = RangeStarts[r];
                            if (RangeEnds[r] == -1 || RangeEnds[r] > pageCount)
                                end = pageCount;
                            partIndex++;
                            // Only the very first range of the whole run creates and opens the
                            // output. Every range, the first included, is then appended.
                            if (isFirstRange)
                                CopyRangePages(reader, partIndex, RangeStarts[r], end, RangeSteps[r], OutputFilePath);
                            isFirstRange = false;
                            AppendRangePages(reader, partIndex, RangeStarts[r], end, RangeSteps[r], addBookmark, isLastFile);
                        }
                        else
                        {
                            // The same shifting scheme as ProcessDocument, using offsets 0,
                            // PageStep, 2·PageStep and so on, applied to this input's page count.
                            for (int offset = 0; offset < pageCount; offset += PageStep)
                            {
                                int start = RangeStarts[r] + offset;
                                int stepEnd = RangeEnds[r] + offset;
                                if (start > pageCount)
                                    continue;
                                if (stepEnd > pageCount)
                                    stepEnd = pageCount;
                                partIndex++;
                                if (isFirstRange)
                                    CopyRangePages(reader, partIndex, RangeStarts[r], end, RangeSteps[r], OutputFilePath);
                                isFirstRange = false;
                                object[] message = new object[7];
                                message[0] = InputFiles[fileIndex];
                                message[1] = Bookmark.DecodeString(typeof(PdfaConverter.FontNameMatcher), 395919674, 1);
                                message[2] = RangeStarts[r];
                                message[3] = Bookmark.DecodeString(typeof(PdfaConverter), 395919673, 2);
                                message[4] = RangeEnds[r];
                                message[5] = Bookmark.DecodeString(typeof(Bookmark), 395919677, 6);
                                message[6] = RangeSteps[r];
                                // Logs the input name together with the unshifted start, end and
                                // step of the range before its shifted copy is appended.
                                Arguments.WriteMessage<string>(DocumentBridge.PdfBridgeHelpers.ConcatObjects(message, 'ő', 'Ĳ'), 23, 14);
                                AppendRangePages(reader, partIndex, start, stepEnd, RangeSteps[r], addBookmark, isLastFile);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                if (VerboseErrors == true)
                {
                    Console.WriteLine(ex.ToString());
                    Console.Write(ex.StackTrace);
                }
                Environment.Exit(1022);
            }
        }

        /// <summary>
        /// Prepares the shared OutputDocument and OutputCopier for outputPath, sizing the document
        /// to page start of the reader. It checks overwrite and folder rules, writes metadata, sets
        /// encryption and then opens the document. Failures end the process with code 1025, so a
        /// normal return always gives back outputPath.
        /// </summary>
        internal static string CopyRangePages(PdfReader reader, int index, int start, int end, int step, string outputPath)
        {
            try
            {
                OutputDocument = new Document(Arguments.GetPageSize<PdfReader>(reader, start, 217, 244));
                FileInfo outputFile = new FileInfo(outputPath);

                // This check is repeated here because this is where the file is actually created.
                // It stops the run with code 1023.
                if (OverwriteOutput == false && outputFile.Exists)
                {
                    Console.Error.WriteLine(DocumentBridge.PdfBridgeHelpers.ComposeThreeStrings<string, string, string>(Bookmark.DecodeString(typeof(IsLicense50.IIsLicenseMgr), 395920907, 6), outputPath, Bookmark.DecodeString(typeof(LicenseManager), 395921139, 1), 703, 'ˏ'));
                    Bookmark.ExitProcess(1023, 'ã', 162);
                }

                DirectoryInfo directory = new DirectoryInfo(outputFile.DirectoryName);
                if (!directory.Exists)
                {
                    // A missing output folder is only created when CreateOutputFolder is set;
                    // otherwise the run stops with an error.
                    if (CreateOutputFolder == true)
                    {
                        try
                        {
                            DocumentBridge.CreateDirectoryInfo<string>(outputFile.DirectoryName, 902, 912);
                        }
                        catch
                        {
                            // A failed creation is only reported. The FileStream below then throws
                            // on the missing folder, and the catch ends the run with code 1025.
                            Arguments.WriteMessage<string>(DocumentBridge.ConcatenateStrings<string, string>(Bookmark.DecodeString(typeof(Bookmark), 395921166, 8), outputFile.DirectoryName, 'Ý', 'ö'), 819, 810);
                        }
                    }
                    else
                    {
                        Console.Error.WriteLine(DocumentBridge.PdfBridgeHelpers.ComposeThreeStrings<string, string, string>(Bookmark.DecodeString(typeof(Bookmark), 395921135, 8), outputFile.DirectoryName, Bookmark.DecodeString(typeof(IsLicense50.ELicenseStatus), 395921230, 7), 782, ';'));
                        Bookmark.ExitProcess(1024, 'ϩ', 936);
                    }
                }

                // FileMode.Create truncates any existing file at this path.
                OutputCopier = new PdfCopy(OutputDocument, new System.IO.FileStream(outputPath, System.IO.FileMode.Create, FileAccess.Write));

                #region documentProperties
                // The Doc* fields come from the last ReadPdfInfo call, so they must be read before
                // this point to be carried over.
                if (KeepOriginal == true)
                {
                    if (DocTitle != null)
                        Arguments.SetDocumentInfo<Document, string>(OutputDocument, DocTitle, 583, 596);
                    if (DocAuthor != null)
                        Arguments.SetDocumentInfo<Document, string>(OutputDocument, DocAuthor, 592, 580);
                    if (DocSubject != null)
                        Arguments.SetDocumentInfo<Document, string>(OutputDocument, DocSubject, 34, 55);
                    if (DocKeywords != null)
                        Arguments.SetDocumentInfo<Document, string>(OutputDocument, DocKeywords, 730, 716);
                    if (DocCreator != null)
                        Arguments.SetDocumentInfo<Document, string>(OutputDocument, DocCreator, 379, 364);
                }

                // The Extra* and Pdf* values are only written when Creator is non-null.
                if (Creator != null)
                {
                    if (ExtraSubject != null)
                        Arguments.SetDocumentInfo<Document, string>(OutputDocument, ExtraSubject, 789, 774);
                    if (ExtraKeywords != null)
                        Arguments.SetDocumentInfo<Document, string>(OutputDocument, ExtraKeywords, 362, 382);
                    if (ExtraTitle != null)
                        Arguments.SetDocumentInfo<Document, string>(OutputDocument, ExtraTitle, 189, 168);
                    if (PdfAuthor != null)
                        OutputDocument.AddAuthor(PdfAuthor);
                    if (PdfCreator != null)
                        OutputDocument.AddCreator(PdfCreator);
                }
                #endregion

                #region encryptDocument
                // iText requires encryption to be set before the document is opened, so this must
                // stay ahead of Open.
                if (EncryptionOption != null)
                {
                    OutputCopier.SetEncryption(UserPasswordBytes, OwnerPasswordBytes, Permissions, Use128BitEncryption);
                }
                #endregion

                // Opening comes last because iText takes document metadata only before Open.
                OutputDocument.Open();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                if (VerboseErrors == true)
                {
                    Console.WriteLine(ex.ToString());
                    Console.Write(ex.StackTrace);
                }
                Environment.Exit(1025);
            }
            return outputPath;
        }

        /// <summary>
        /// Draws a decoded phrase on every page of the file at path. The result goes to a temporary
        /// file, which is copied over path when done. Encrypted output is opened with the owner
        /// password and encrypted again with the same settings. Errors are only printed to standard
        /// output, and the run continues.
        /// </summary>
        internal static void StampFile(string path)
        {
            try
            {
                // A GUID gives every call its own temporary name under the system temp path.
                string tempPath = DocumentBridge.PdfBridgeHelpers.ComposeThreeStrings<string, string, string>(Bookmark.GetTempPath(894, 815), DocumentBridge.CreateGuid(524, 621).ToString(), Bookmark.DecodeString(typeof(IsLicense50.ELicenseStatus), 395926910, 1), 775, '͵');
                if (!PdfBridge2.CheckStringOrPath<string>(DocumentBridge.GetFileNamePart<string>(tempPath, 694, 702), 642, 'ʁ'))
                {
                    DocumentBridge.CreateDirectoryInfo<string>(DocumentBridge.GetFileNamePart<string>(tempPath, 889, 881), 790, 768);
                }

                using (FileStream stream = new FileStream(tempPath, FileMode.Create))
                {
                    PdfReader reader;
                    // Opening with the owner password gives the stamper permission to change an
                    // encrypted file.
                    if (EncryptionOption != null)
                        reader = new PdfReader(path, OwnerPasswordBytes);
                    else
                        reader = new PdfReader(path);

                    PdfStamper stamper = new PdfStamper(reader, stream);
                    if (EncryptionOption != null)
                    {
                        // Without this the stamped copy would be written unencrypted. It reuses
                        // the same passwords, permissions and key length as CopyRangePages.
                        DocumentBridge.EncryptStamper<PdfStamper>(stamper, UserPasswordBytes, OwnerPasswordBytes, Permissions, Use128BitEncryption, 'ǔ', 'ǒ');
                    }

                    // Pages are numbered from 1 through the count inclusive, and each page gets
                    // the same text.
                    for (int page = 1; page <= DocumentBridge.GetPdfReaderInfo<PdfReader>(reader, 77, 76); page++)
                    {
                        PdfContentByte overContent = DocumentBridge.PdfBridgeHelpers.GetOverContent<PdfStamper>(stamper, page, 579, 523);
                        // Text goes on the over-content layer at x 20, y 20 with rotation 0, in a
                        // 30-point font, above the existing page content.
                        Bookmark.ShowTextAligned<Phrase, PdfContentByte>(overContent, 0, new Phrase(Bookmark.DecodeString(typeof(PdfBridge.TextCatalog), 395926898, 6), DocumentBridge.PdfBridgeHelpers.GetFontByName<string>(Bookmark.DecodeString(typeof(Program), 395926874, 6), 30f, 305, 304)), 20f, 20f, 0f, 'ʔ', 'ʺ');
                    }

                    // The stamper must be closed, which writes the temporary file, before the
                    // reader is closed and before the stream is disposed.
                    DocumentBridge.CloseStamper<PdfStamper>(stamper, 486, 401);
                    reader.Close();
                }

                // The original is replaced only after stamping has finished. The temporary file
                // and then its folder are removed afterwards.
                File.Copy(tempPath, path, true);
                File.Delete(tempPath);
                Directory.Delete(Path.GetDirectoryName(tempPath));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Writes a text report on SourceFilePath to the file named by GetOutputFileName(0, 0). The
        /// report covers the path, reader values, info fields with defaults for missing ones, the
        /// version, the encryption state and the XMP metadata. With SplitByPage set, it also copies
        /// the source next to that output. Any failure ends the process with code 1027.
        /// </summary>
        internal static void WriteInfoFile()
        {
            try
            {
                PdfReader reader;
                string text = Bookmark.DecodeString(typeof(IsLicense50.IIsLicenseMgr), 395922783, 5);

                if (!PdfBridge2.CheckStringOrPath<string>(UserPassword, 421, 'Ƨ'))
                {
                    reader = new PdfReader(SourceFilePath, PdfBridge2.GetEncodedBytes<string, Encoding>(DocumentBridge.GetTextEncoding(858, '\u030F'), UserPassword, 'ǩ', 402));
                }
                else
                {
                    reader = new PdfReader(SourceFilePath);
                }

                ReadPdfInfo(reader);
                Arguments.WriteMessage<string>(GetOutputFileName(0, 0), 752, 745);

                if (SplitByPage == true)
                {
                    // The copy's name is the output name plus a decoded suffix, and an existing
                    // copy is overwritten.
                    string copyPath = GetOutputFileName(0, 0);
                    copyPath = DocumentBridge.ConcatenateStrings<string, string>(copyPath, Bookmark.DecodeString(typeof(Program), 395922404, 4), 'Ó', 'þ');
                    Arguments.CopyFile<string, string>(SourceFilePath, copyPath, true, 803, 872);
                }

                using (FileStream stream = DocumentBridge.PdfBridgeHelpers.CreateFileStream<string>(GetOutputFileName(0, 0), 334, 308))
                {
                    // Missing info fields get decoded defaults, so none of the concatenations
                    // below receives null. This also changes the shared Doc* fields for any later
                    // user.
                    if (DocTitle == null)
                        DocTitle = Bookmark.DecodeString(typeof(PdfaConverter.FontNameChecker), 395922777, 3);
                    if (DocKeywords == null)
                        DocKeywords = Bookmark.DecodeString(typeof(PdfaConverter.FontNameChecker), 395922781, 7);
                    if (DocAuthor == null)
                        DocAuthor = Bookmark.DecodeString(typeof(DocumentBridge), 395922783, 5);
                    if (DocSubject == null)
                        DocSubject = Bookmark.DecodeString(typeof(IsLicense50.IsLicenseMgr), 395922778, 0);
                    if (DocCreator == null)
                        DocCreator = Bookmark.DecodeString(typeof(LicenseManager), 395922781, 7);

                    // The report is built by appending labelled sections in a fixed order. Each
                    // helper call adds a label, a value and a closing string.
                    text = DocumentBridge.ConcatenateStrings<string, string>(text, Bookmark.DecodeString(typeof(LicenseManager), 395926858, 0), 'ź', 'ő');
                    text = DocumentBridge.ConcatenateStrings<string, string>(text, Bookmark.DecodeString(typeof(IsLicense50.ELicenseStatus), 395926841, 8), '\u0302', '\u0329');
                    text = Bookmark.ConcatStrings<string, string, string, string>(text, Bookmark.DecodeString(typeof(Program), 395926822, 6), SourceFilePath, Bookmark.DecodeString(typeof(PdfBridge2), 395926813, 2), 227, 223);

                    object[] parts = new object[4];
                    parts[0] = text;
                    parts[1] = Bookmark.DecodeString(typeof(Bookmark), 395926812, 8);
                    parts[2] = DocumentBridge.GetPdfReaderInfo<PdfReader>(reader, 847, 846);
                    parts[3] = Bookmark.DecodeString(typeof(PdfaConverter.FontNameMatcher), 395926786, 0);
                    text = DocumentBridge.PdfBridgeHelpers.ConcatObjects(parts, 'Ǥ', 'Ƈ');

                    text = Bookmark.ConcatStrings<string, string, string, string>(text, Bookmark.DecodeString(typeof(Arguments), 395927030, 8), DocTitle, Bookmark.DecodeString(typeof(IsLicense50.ELicenseStatus), 395927031, 3), 563, 527);
                    text = Bookmark.ConcatStrings<string, string, string, string>(text, Bookmark.DecodeString(typeof(DocumentBridge), 395927009, 1), DocKeywords, Bookmark.DecodeString(typeof(LicenseManager), 395927001, 4), 537, 549);
                    text = Bookmark.ConcatStrings<string, string, string, string>(text, Bookmark.DecodeString(typeof(Bookmark), 395926988, 4), DocAuthor, Bookmark.DecodeString(typeof(PdfBridge2), 395926981, 1), 887, 843);
                    text = Bookmark.ConcatStrings<string, string, string, string>(text, Bookmark.DecodeString(typeof(Arguments), 395926966, 0), DocSubject, Bookmark.DecodeString(typeof(Program), 395926946, 3), 705, 765);
                    text = Bookmark.ConcatStrings<string, string, string, string>(text, Bookmark.DecodeString(typeof(PdfaConverter), 395926929, 3), DocCreator, Bookmark.DecodeString(typeof(DocumentBridge), 395926918, 8), 1016, 964);

                    parts = new object[4];
                    parts[0] = text;
                    parts[1] = Bookmark.DecodeString(typeof(IsLicense50.IsLicenseMgr), 395926640, 8);
                    parts[2] = DocumentBridge.GetPdfVersionChar<PdfReader>(reader, 729, 644);
                    parts[3] = Bookmark.DecodeString(typeof(PdfaConverter.FontNameChecker), 395926638, 7);
                    text = DocumentBridge.PdfBridgeHelpers.ConcatObjects(parts, 'E', '&');

                    parts = new object[4];
                    parts[0] = text;
                    parts[1] = Bookmark.DecodeString(typeof(IsLicense50.ELicenseStatus), 395926608, 8);
                    parts[2] = DocumentBridge.GetPdfReaderInfo<PdfReader>(reader, 537, 539);
                    parts[3] = Bookmark.DecodeString(typeof(Arguments), 395926604, 7);
                    text = DocumentBridge.PdfBridgeHelpers.ConcatObjects(parts, 'Ï', '¬');

                    parts = new object[4];
                    parts[0] = text;
                    parts[1] = Bookmark.DecodeString(typeof(PdfBridge.TextCatalog), 395926592, 4);
                    parts[2] = DocumentBridge.GetPdfReaderInfo<PdfReader>(reader, 438, 437);
                    parts[3] = Bookmark.DecodeString(typeof(LicenseManager), 395926577, 5);
                    text = DocumentBridge.PdfBridgeHelpers.ConcatObjects(parts, '˽', 'ʞ');

                    parts = new object[4];
                    parts[0] = text;
                    parts[1] = Bookmark.DecodeString(typeof(PdfaConverter), 395926558, 4);
                    parts[2] = Bookmark.IsReaderEncrypted<PdfReader>(reader, 2, 90);
                    parts[3] = Bookmark.DecodeString(typeof(IsLicense50.IsLicenseMgr), 395926537, 3);
                    text = DocumentBridge.PdfBridgeHelpers.ConcatObjects(parts, 'ͳ', '\u0310');

                    string metadata;
                    // When GetReaderMetadata returns null, a decoded placeholder is used.
                    // Otherwise the metadata bytes are decoded with the encoding from
                    // GetTextEncoding.
                    if (PdfBridge2.GetReaderMetadata<PdfReader>(reader, 'ǌ', 457) == null)
                        metadata = Bookmark.DecodeString(typeof(IsLicense50.IIsLicenseMgr), 395922770, 8);
                    else
                        metadata = Arguments.DecodeBytes<Encoding>(DocumentBridge.GetTextEncoding(917, 'π'), PdfBridge2.GetReaderMetadata<PdfReader>(reader, 'ɖ', 595), 99, 53);

                    text = string.Concat(text, Bookmark.DecodeString(typeof(LicenseManager), 395926780, 4), metadata, Bookmark.DecodeString(typeof(PDFAFontsEmbedded), 395926765, 2));
                    text = string.Concat(text, Bookmark.DecodeString(typeof(PdfBridge.MessageCatalog), 395926747, 7));

                    // UTF8Encoding(true) only affects GetPreamble. GetBytes adds no byte-order
                    // mark, so the file holds just the encoded text.
                    byte[] bytes = new UTF8Encoding(true).GetBytes(text);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                if (VerboseErrors == true)
                {
                    Console.WriteLine(ex.ToString());
                    Console.Write(ex.StackTrace);
                }
                Environment.Exit(1027);
            }
        }

        /// <summary>
        /// Orders the rows built in ParseRanges by their page number in element 1, smallest first.
        /// Rows with the placeholder page -2 come first.
        /// </summary>
        internal sealed class RangeComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                int[] first = (int[])x;
                int[] second = (int[])y;
                // Subtraction is enough for page numbers, which stay far from int overflow. Pages
                // 9 and 5 give 4, so page 5 sorts first.
                return first[1] - second[1];
            }
        }
    }
}
