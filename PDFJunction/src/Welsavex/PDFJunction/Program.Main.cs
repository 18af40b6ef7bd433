using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommandLine.Utility;
using iTextSharp.text.pdf;
using PdfBridge;

namespace Welsavex.PDFJunction
{
    public partial class Program
    {
        /// <summary>
        /// PDFJunction.exe -operation -i=source -o=target [options], as the desktop front end
        /// builds it. Operations: split (with -s single pages, -k top level bookmarks, or
        /// -r "ranges" such as "1-2,4" and -g n to repeat them every n pages), merge (the PDFs of
        /// the source folder, -b adds a bookmark per input), get (the information file), pdfa
        /// (/version=n). -m keeps the source's document properties. Every setting is read through
        /// GetOptionValue, so it may also come from the application settings.
        /// </summary>
        static void Main(string[] args)
        {
            CommandArguments = new Arguments(args);
            StatusMessage = "PDFJunction";
            PrintBannerAndCheck();

            string source = GetOptionValue("i");
            string target = GetOptionValue("o");
            KeepOriginal = GetOptionValue("m") != null;
            AddBookmarks = GetOptionValue("b") != null;
            VerboseErrors = GetOptionValue("verbose") != null;
            Bookmarks = new List<Bookmark>();
            BookmarkNodes = new ArrayList();

            if (source == null || target == null || !(File.Exists(source) || Directory.Exists(source)))
            {
                Console.Error.WriteLine("Usage: PDFJunction.exe -split|-merge|-get|-pdfa -i=<source> -o=<target> [-s|-k|-r \"ranges\" [-g n]] [-m] [-b]. The source was not found: " + source);
                Environment.Exit(1);
            }
            SourceFilePath = source;
            OutputFilePath = target;
            OutputDirectory = target;

            if (GetOptionValue("split") != null)
            {
                RangeSteps = new int[] { 1 };
                if (GetOptionValue("k") != null)
                    ParseRanges();
                else if (GetOptionValue("r") != null)
                    ReadRanges(GetOptionValue("r"));
                else
                {
                    // Single pages: the one-page range 1-1 repeated on every page.
                    RangeStarts = new int[] { 1 };
                    RangeEnds = new int[] { 1 };
                    PageStep = 1;
                }
                if (GetOptionValue("g") != null)
                    PageStep = int.Parse(GetOptionValue("g"));
                Directory.CreateDirectory(OutputDirectory);
                ProcessDocument();
            }
            else if (GetOptionValue("merge") != null)
            {
                InputFiles = File.Exists(source) ? new[] { source } : DirectoryWalker.FindPdfFiles(source, GetOptionValue("tree") != null);
                RangeStarts = new int[] { 1 };
                RangeEnds = new int[] { -1 };
                RangeSteps = new int[] { 1 };
                SplitFiles();
                OutputDocument.Close();
            }
            else if (GetOptionValue("get") != null)
            {
                WriteInfoFile();
            }
            else if (GetOptionValue("pdfa") != null)
            {
                File.Copy(source, target, true);
                if (!new PdfaConverter(target, target, int.Parse(GetOptionValue("version") ?? "1")).Validate())
                    Environment.Exit(1);
            }
            else
            {
                Console.Error.WriteLine("No operation was given: -split, -merge, -get or -pdfa.");
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Ranges such as "1-2,4,7-": a single page ends where it starts; a missing end lies past
        /// any last page, so that ProcessDocument cuts it back to the last page, with or without -g.
        /// </summary>
        private static void ReadRanges(string text)
        {
            string[] ranges = text.Split(',');
            RangeStarts = new int[ranges.Length];
            RangeEnds = new int[ranges.Length];
            RangeSteps = new int[ranges.Length];
            for (int r = 0; r < ranges.Length; r++)
            {
                string[] bounds = ranges[r].Split('-');
                RangeStarts[r] = int.Parse(bounds[0]);
                RangeEnds[r] = bounds.Length == 1 ? RangeStarts[r] : bounds[1].Trim().Length == 0 ? int.MaxValue / 2 : int.Parse(bounds[1]);
                RangeSteps[r] = 1;
            }
        }

        /// <summary>
        /// Part 0 is the output file itself; part n of a split is named after the source with
        /// _n, in the output folder.
        /// </summary>
        internal static string GetOutputFileName(int index, int page)
        {
            if (index == 0)
                return OutputFilePath;
            return Path.Combine(OutputDirectory, Path.GetFileNameWithoutExtension(SourceFilePath) + "_" + index + ".pdf");
        }

        /// <summary>Writes one part of a split: the pages start to end, every step-th one.</summary>
        internal static string CopyRangePages(PdfReader reader, int index, int start, int end, int step)
        {
            string outputPath = CopyRangePages(reader, index, start, end, step, GetOutputFileName(index, start));
            AppendRangePages(reader, index, start, end, step, false, false);
            OutputDocument.Close();
            return outputPath;
        }

        /// <summary>
        /// Adds the pages start to end, every step-th one, to the open output. With the last
        /// input of a merge and -b, each input's bookmark becomes the output's outline.
        /// </summary>
        internal static void AppendRangePages(PdfReader reader, int index, int start, int end, int step, bool addBookmark, bool isLastFile)
        {
            for (int page = start; page <= end; page += Math.Max(1, step))
            {
                OutputCopier.AddPage(OutputCopier.GetImportedPage(reader, page));
                PageCounter++;
            }
            if (isLastFile && addBookmark && AddBookmarks && BookmarkNodes.Count == 0)
            {
                SerializeBookmarks();
                OutputCopier.Outlines = BookmarkNodes.Cast<Hashtable>().Select(node => (System.util.INullValueDictionary<string, object>)new System.util.NullValueDictionary<string, object>(node.Cast<DictionaryEntry>().ToDictionary(e => (string)e.Key, e => e.Value))).ToList();
            }
        }

        /// <summary>The PDF files of a folder, and of its subfolders for a tree, by name.</summary>
        internal sealed class DirectoryWalker
        {
            internal static string[] FindPdfFiles(string folder, bool tree)
            {
                IEnumerable<DirectoryInfo> folders = tree ? EnumerateDirectories(new DirectoryInfo(folder)) : new[] { new DirectoryInfo(folder) };
                return folders.SelectMany(d => d.GetFiles("*.pdf")).Select(f => f.FullName).OrderBy(f => f).ToArray();
            }
        }
    }
}
