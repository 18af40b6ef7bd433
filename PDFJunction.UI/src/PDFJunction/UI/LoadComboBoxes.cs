/*
 * Builds the fixed option lists that the UI's combo boxes show. Each list holds ComboBoxItem
 * entries with a display Name and a Value string, and some entries also have a ToolTip. The lists
 * live in static fields behind public static properties, so all code in the process shares them
 * and no instance owns them. Constructing a LoadComboBoxes object is what fills them: until one is
 * created, every property returns null, and each later construction replaces every list with new
 * ones. Only the operations list varies, depending on MainWindow.IsPE at the moment of
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDFJunction.UI
{
    /// <summary>
    /// Only the constructor does any work; an instance holds no state of its own, because
    /// everything it builds goes into static fields.
    /// </summary>
    class LoadComboBoxes
    {
        /// <summary>
        /// These are the backing fields for the properties below. Each stays null until the
        /// constructor runs, and any caller can replace it at any time through the public setter.
        /// </summary>
        private static List<ComboBoxItem> _despeckle;
        private static List<ComboBoxItem> _dpi;
        private static List<ComboBoxItem> _dept;
        private static List<ComboBoxItem> _extractImageMethod;
        private static List<ComboBoxItem> _welsavexOCRLanguages;
        private static List<ComboBoxItem> _operation;
        private static List<ComboBoxItem> _tiffCompression;
        private static List<ComboBoxItem> _pdfConformance;
        private static List<ComboBoxItem> _fileTypes;
        private static List<ComboBoxItem> _splitOptions;
        private static List<ComboBoxItem> _fileOption;
        private static List<ComboBoxItem> _pageMode;
        private static List<ComboBoxItem> _pageLayout;
        private static List<ComboBoxItem> _nonFullscreenMode;
        private static List<ComboBoxItem> _pdfAVersion;
        private static List<ComboBoxItem> _pdfAVersion1;
        private static List<ComboBoxItem> _pdfAVersion2;
        private static List<ComboBoxItem> _imageCompression;
        private static List<ComboBoxItem> _fontEmbedding;
        private static List<ComboBoxItem> _fontSubstition;
        private static List<ComboBoxItem> _paperOrientation;

        #region |   Properties   |

        /// <summary>
        /// Every getter hands out the stored list itself, not a copy. Adding to or removing from a
        /// returned list therefore changes what every later reader sees, until the next
        /// construction assigns a new list.
        /// </summary>
        public static List<ComboBoxItem> Despeckle
        {
            get { return _despeckle; }
            set { _despeckle = value; }
        }
        public static List<ComboBoxItem> DPI
        {
            get { return _dpi; }
            set { _dpi = value; }
        }
        public static List<ComboBoxItem> Dept
        {
            get { return _dept; }
            set { _dept = value; }
        }
        public static List<ComboBoxItem> ExtractImageMethod
        {
            get { return _extractImageMethod; }
            set { _extractImageMethod = value; }
        }
        public static List<ComboBoxItem> WelsavexOCRLanguages
        {
            get { return _welsavexOCRLanguages; }
            set { _welsavexOCRLanguages = value; }
        }
        /// <summary>
        /// Operations returns whichever of the two operation lists the most recent construction
        /// chose.
        /// </summary>
        public static List<ComboBoxItem> Operations
        {
            get { return _operation; }
            set { _operation = value; }
        }
        public static List<ComboBoxItem> TiffCompression
        {
            get { return _tiffCompression; }
            set { _tiffCompression = value; }
        }

        public static List<ComboBoxItem> PDFConformance
        {
            get { return _pdfConformance; }
            set { _pdfConformance = value; }
        }

        public static List<ComboBoxItem> FileTypes
        {
            get { return _fileTypes; }
            set { _fileTypes = value; }
        }

        public static List<ComboBoxItem> SplitOptions
        {
            get { return _splitOptions; }
            set { _splitOptions = value; }
        }

        public static List<ComboBoxItem> FileOption
        {
            get { return _fileOption; }
            set { _fileOption = value; }
        }

        public static List<ComboBoxItem> PageMode
        {
            get { return _pageMode; }
            set { _pageMode = value; }
        }

        public static List<ComboBoxItem> PageLayout
        {
            get { return _pageLayout; }
            set { _pageLayout = value; }
        }

        public static List<ComboBoxItem> NonFullscreenMode
        {
            get { return _nonFullscreenMode; }
            set { _nonFullscreenMode = value; }
        }

        public static List<ComboBoxItem> PDFAVersion
        {
            get { return _pdfAVersion; }
            set { _pdfAVersion = value; }
        }

        public static List<ComboBoxItem> PDFAVersion1
        {
            get { return _pdfAVersion1; }
            set { _pdfAVersion1 = value; }
        }

        public static List<ComboBoxItem> PDFAVersion2
        {
            get { return _pdfAVersion2; }
            set { _pdfAVersion2 = value; }
        }

        public static List<ComboBoxItem> ImageCompression
        {
            get { return _imageCompression; }
            set { _imageCompression = value; }
        }

        public static List<ComboBoxItem> FontEmbedding
        {
            get { return _fontEmbedding; }
            set { _fontEmbedding = value; }
        }

        public static List<ComboBoxItem> FontSubstition
        {
            get { return _fontSubstition; }
            set { _fontSubstition = value; }
        }

        public static List<ComboBoxItem> PaperOrientation
        {
            get { return _paperOrientation; }
            set { _paperOrientation = value; }
        }
        #endregion

        /// <summary>
        /// Each block fills a local list first and then assigns it to its property in one step, so
        /// the property goes straight from the old list to the complete new one. The blocks do not
        /// depend on each other; only the Operations block reads outside state.
        /// </summary>
        public LoadComboBoxes()
        {
            // An entry with an empty Value, like "Default" here, adds no text when its Value is
            // appended to any other string.
            List<ComboBoxItem> paperOrientation = new List<ComboBoxItem>();
            paperOrientation.Add(new ComboBoxItem { Name = "Default", Value = "" });
            paperOrientation.Add(new ComboBoxItem { Name = "Landscape", Value = "  /PaperOrientation=\"PRN_PAPER_ORIENT_LANDSCAPE\"" });
            paperOrientation.Add(new ComboBoxItem { Name = "Portrait", Value = "  /PaperOrientation=\"PRN_PAPER_ORIENT_PORTRAIT\"" });
            PaperOrientation = paperOrientation;

            // Three PDF/A lists follow. This one has no "None" entry, so any selection from it
            // names a version. The other two start with "None" at position 0, which moves each
            // version one position later. The three also write the version differently: "=1" here,
            // a space before the digit in PDFAVersion, and quotes around "=" in PDFAVersion1. A
            // Value from one list therefore cannot be swapped for another list's Value.
            List<ComboBoxItem> pdfaVersion2 = new List<ComboBoxItem>();
            pdfaVersion2.Add(new ComboBoxItem { Name = "PDF/A-1b", Value = " /pdfa /version=1", ToolTip = "The output pdf file will conform to PDF/A-1b standards" });
            pdfaVersion2.Add(new ComboBoxItem { Name = "PDF/A-2b", Value = " /pdfa /version=2", ToolTip = "The output pdf file will conform to PDF/A-2b standards" });
            pdfaVersion2.Add(new ComboBoxItem { Name = "PDF/A-3b", Value = " /pdfa /version=3", ToolTip = "The output pdf file will conform to PDF/A-3b standards" });
            PDFAVersion2 = pdfaVersion2;

            List<ComboBoxItem> pdfaVersion = new List<ComboBoxItem>();
            pdfaVersion.Add(new ComboBoxItem { Name = "None", Value = "", ToolTip = "The output pdf file will not conform to any PDF/A standards" });
            pdfaVersion.Add(new ComboBoxItem { Name = "PDF/A-1b", Value = " /pdfa /version 1", ToolTip = "The output pdf file will conform to PDF/A-1b standards" });
            pdfaVersion.Add(new ComboBoxItem { Name = "PDF/A-2b", Value = " /pdfa /version 2", ToolTip = "The output pdf file will conform to PDF/A-2b standards" });
            pdfaVersion.Add(new ComboBoxItem { Name = "PDF/A-3b", Value = " /pdfa /version 3", ToolTip = "The output pdf file will conform to PDF/A-3b standards" });
            PDFAVersion = pdfaVersion;

            List<ComboBoxItem> pdfaVersion1 = new List<ComboBoxItem>();
            pdfaVersion1.Add(new ComboBoxItem { Name = "None", Value = "", ToolTip = "The output pdf file will not conform to any PDF/A standards" });
            // The escaped quotes give a Value that reads: space, double quote, space, /pdfa
            // /version=, double quote, then the digit.
            pdfaVersion1.Add(new ComboBoxItem { Name = "PDF/A-1b", Value = " \" /pdfa /version=\"1", ToolTip = "The output pdf file will conform to PDF/A-1b standards" });
            pdfaVersion1.Add(new ComboBoxItem { Name = "PDF/A-2b", Value = " \" /pdfa /version=\"2", ToolTip = "The output pdf file will conform to PDF/A-2b standards" });
            pdfaVersion1.Add(new ComboBoxItem { Name = "PDF/A-3b", Value = " \" /pdfa /version=\"3", ToolTip = "The output pdf file will conform to PDF/A-3b standards" });
            PDFAVersion1 = pdfaVersion1;

            // The font lists and the non-default image compression entries share one form: a
            // leading space, an option name, "=", and a constant name in double quotes that are
            // escaped in the C# literal.
            List<ComboBoxItem> fontSubstition = new List<ComboBoxItem>();
            fontSubstition.Add(new ComboBoxItem { Name = "None", Value = " /FontSubstitution=\"PRN_FONT_SUBST_NONE\""});
            fontSubstition.Add(new ComboBoxItem { Name = "PDF", Value = " /FontSubstitution=\"PRN_FONT_SUBST_PDF\"" });
            fontSubstition.Add(new ComboBoxItem { Name = "Table", Value = " /FontSubstitution=\"PRN_FONT_SUBST_TABLE\""});
            FontSubstition = fontSubstition;

            List<ComboBoxItem> fontEmbedding = new List<ComboBoxItem>();
            fontEmbedding.Add(new ComboBoxItem { Name = "None",Value = " /FontEmbedding=\"PRN_FONT_EMBED_NONE\""});
            fontEmbedding.Add(new ComboBoxItem { Name = "Subset", Value = " /FontEmbedding=\"PRN_FONT_EMBED_SUBSET\"" });
            fontEmbedding.Add(new ComboBoxItem { Name = "Full Font", Value = " /FontEmbedding=\"PRN_FONT_EMBED_FULLSET\""});
            FontEmbedding = fontEmbedding;

            List<ComboBoxItem> imageCompression = new List<ComboBoxItem>();
            imageCompression.Add(new ComboBoxItem { Name = "Default", Value = ""});
            imageCompression.Add(new ComboBoxItem { Name = "JPEG", Value = "  /ImageCompression=\"PRN_IMAGE_COMPRESS_JPEG\"", ToolTip = "For black & white documents “Group 4” should be selected."});
            imageCompression.Add(new ComboBoxItem { Name = "ZIP", Value = "  /ImageCompression=\"PRN_IMAGE_COMPRESS_ZIP\"", ToolTip = "For color, “LZW” should be used."});
            ImageCompression = imageCompression;

            // PageMode and PageLayout Values are bare lowercase words, with no leading space or
            // switch prefix, unlike most other lists. The "Bookmark And Thumnail Open" entry packs
            // two words into one Value, separated by a comma.
            List<ComboBoxItem> pageMode = new List<ComboBoxItem>();
            pageMode.Add(new ComboBoxItem { Name = "Default", Value = ""});
            pageMode.Add(new ComboBoxItem { Name = "Neither Bookmarks Nor Thumbnails Open", Value = "pagemodeusenone" });
            pageMode.Add(new ComboBoxItem { Name = "Bookmark Open", Value = "pagemodeuseoutlines" });
            pageMode.Add(new ComboBoxItem { Name = "Thumbnails Open", Value = "pagemodeusethumbs" });
            pageMode.Add(new ComboBoxItem { Name = "Bookmark And Thumnail Open", Value = "pagemodeusethumbs,pagemodeuseoutlines" });
            pageMode.Add(new ComboBoxItem { Name = "Fullscreen", Value = "pagemodefullscreen" });
            PageMode = pageMode;

            List<ComboBoxItem> pageLayout = new List<ComboBoxItem>();
            pageLayout.Add(new ComboBoxItem { Name = "Default", Value = ""});
            pageLayout.Add(new ComboBoxItem { Name = "Single Page", Value = "pagelayoutsinglepage"});
            pageLayout.Add(new ComboBoxItem { Name = "Continuous (one column)", Value = "pagelayoutonecolumn" });
            pageLayout.Add(new ComboBoxItem { Name = "Continuous Facing (odd pages left)", Value = "pagelayouttwocolumnleft" });
            pageLayout.Add(new ComboBoxItem { Name = "Continuous Facing (odd pages right)", Value = "pagelayouttwocolumnright" });
            PageLayout = pageLayout;

            // NonFullscreenMode has four entries against PageMode's six, with neither a fullscreen
            // choice nor a combined bookmarks-and-thumbnails choice.
            List<ComboBoxItem> nonFullscreenMode = new List<ComboBoxItem>();
            nonFullscreenMode.Add(new ComboBoxItem { Name = "Default", Value = ""});
            nonFullscreenMode.Add(new ComboBoxItem { Name = "Neither Bookmarks Nor Thumbnails Open", Value = "nonfullscreenpagemodeusenone" });
            nonFullscreenMode.Add(new ComboBoxItem { Name = "Bookmark Open", Value = "nonfullscreenpagemodeusenoutline" });
            nonFullscreenMode.Add(new ComboBoxItem { Name = "Thumbnails Open", Value = "nonfullscreenpagemodeusethumbs" });
            NonFullscreenMode = nonFullscreenMode;

            // TiffCompression has no empty default entry, so a choice from it always yields a
            // /TIFFCompression switch.
            List<ComboBoxItem> tiffCompression = new List<ComboBoxItem>();
            tiffCompression.Add(new ComboBoxItem { Name = "Group 4 (Black and White)", Value = " /TIFFCompression=Group4", ToolTip = "For black & white documents “Group 4” should be selected." });
            tiffCompression.Add(new ComboBoxItem { Name = "LZW (Color)", Value = " /TIFFCompression=LZW", ToolTip = "For color, “LZW” should be used." });
            TiffCompression = tiffCompression;

            // FileOption Values are the digit strings "1", "2" and "3" rather than switches, in
            // the same order as the Names File, Folder and Tree.
            List<ComboBoxItem> fileOption = new List<ComboBoxItem>();
            fileOption.Add(new ComboBoxItem { Name = "File", Value = "1" });
            fileOption.Add(new ComboBoxItem { Name = "Folder", Value = "2" });
            fileOption.Add(new ComboBoxItem { Name = "Tree", Value = "3" });
            FileOption = fileOption;

            // PDFConformance mixes PDF/A and PDF/X choices in one list; only "None" has an empty
            // Value.
            List<ComboBoxItem> pdfConformance = new List<ComboBoxItem>();
            pdfConformance.Add(new ComboBoxItem { Name = "None", Value = "", ToolTip = "The output pdf file will not conform to any PDF/A standards" });
            pdfConformance.Add(new ComboBoxItem { Name = "PDF/A-1b", Value = " /pdfa", ToolTip = "The output pdf file will conform to PDF/A-1b standards" });
            pdfConformance.Add(new ComboBoxItem { Name = "PDF/X-1a", Value = " /pdfx1a ", ToolTip = "The output pdf file will conform to PDF/X-1a standards" });
            pdfConformance.Add(new ComboBoxItem { Name = "PDF/X-3", Value = " /pdfx3", ToolTip = "The output pdf file will conform to PDF/X-3 standards" });
            PDFConformance = pdfConformance;

            // Each output format maps to " -g" followed by a number, while "None" yields no switch
            // at all.
            List<ComboBoxItem> fileTypes = new List<ComboBoxItem>();
            fileTypes.Add(new ComboBoxItem { Name = "None", Value = "", ToolTip = "Does not generate a text file." });
            fileTypes.Add(new ComboBoxItem { Name = "Plain Text", Value = " -g 4", ToolTip = "Generates the OCR result to a text file." });
            fileTypes.Add(new ComboBoxItem { Name = "RTF", Value = " -g 8", ToolTip = "Generates the OCR result to a word document." });
            fileTypes.Add(new ComboBoxItem { Name = "HTML", Value = " -g 6", ToolTip = "Generates the OCR result to a HTML document." });
            FileTypes = fileTypes;

            // SplitOptions Values are single lowercase keywords rather than switches.
            List<ComboBoxItem> splitOptions = new List<ComboBoxItem>();
            splitOptions.Add(new ComboBoxItem { Name = "Split into Single Pages", Value = "single", ToolTip = "This option will split a multipage PDF file into single page PDF files." });
            splitOptions.Add(new ComboBoxItem { Name = "Split By Top Level Bookmarks", Value = "bookmarks", ToolTip = "This option will split pdf file with bookmarks, it will produce a PDF file for each top level bookmark." });
            splitOptions.Add(new ComboBoxItem { Name = "Split By Page Ranges", Value = "ranges", ToolTip = "Set of page ranges separated by commas that defines which pages from the original should be extracted." });
            splitOptions.Add(new ComboBoxItem { Name = "Split By Repeating Page Ranges", Value = "repeatranges", ToolTip = "Apply the page range to each set of Page Ranges pages within the document. For example if 2-4 is specified for page ranges, and 4 is specified as the repeating range, then the range is re-applied every 4 pages. Hence the file is split such that the first output file contains pages 2-4 from the original document, the second contains pages 6-8 and so on." });
            SplitOptions = splitOptions;

            // MainWindow.IsPE is read only here, so changing it later has no effect on Operations
            // until another LoadComboBoxes is constructed. When it is true, the list gains "topdf"
            // at the front and "pdfa" at the end. The eight shared entries keep their relative
            // order, but each moves up one position: position 0 is "topdf" with IsPE set and
            // "pdftotiff" without it, and position 1 is "pdftotiff" versus "split".
            if (MainWindow.IsPE)
            {
                var operations = new List<ComboBoxItem>();
                operations.Add(new ComboBoxItem { Name = "Convert Any File to PDF", Value = "topdf" });
                operations.Add(new ComboBoxItem { Name = "Convert PDF to TIFF", Value = "pdftotiff" });
                operations.Add(new ComboBoxItem { Name = "Split PDF", Value = "split" });
                operations.Add(new ComboBoxItem { Name = "Merge PDF", Value = "merge" });
                operations.Add(new ComboBoxItem { Name = "Extract Text", Value = "pdftotxt" });
                operations.Add(new ComboBoxItem { Name = "Web Optimize", Value = "weboptimize" });
                operations.Add(new ComboBoxItem { Name = "Create Property XML File", Value = "get" });
                operations.Add(new ComboBoxItem { Name = "Set PDF Properties", Value = "set" });
                operations.Add(new ComboBoxItem { Name = "Set XMP Properties", Value = "setxmp" });
                operations.Add(new ComboBoxItem { Name = "Convert PDF to PDF/A", Value = "pdfa" });
                Operations = operations;
            }
            else
            {
                // Without IsPE, the eight common operations start at position 0. Any code that
                // picks an operation by position rather than by Value therefore gets a different
                // operation in the two modes.
                var operations = new List<ComboBoxItem>();
                operations.Add(new ComboBoxItem { Name = "Convert PDF to TIFF", Value = "pdftotiff" });
                operations.Add(new ComboBoxItem { Name = "Split PDF", Value = "split" });
                operations.Add(new ComboBoxItem { Name = "Merge PDF", Value = "merge" });
                operations.Add(new ComboBoxItem { Name = "Extract Text", Value = "pdftotxt" });
                operations.Add(new ComboBoxItem { Name = "Web Optimize", Value = "weboptimize" });
                operations.Add(new ComboBoxItem { Name = "Create Property XML File", Value = "get" });
                operations.Add(new ComboBoxItem { Name = "Set PDF Properties", Value = "set" });
                operations.Add(new ComboBoxItem { Name = "Set XMP Properties", Value = "setxmp" });
                Operations = operations;
            }

            // Position 0, "No Despeckle", has an empty Value. Positions 1 to 9 each hold " -8 "
            // followed by the same digit as their Name, so position 4 yields " -8 4".
            List<ComboBoxItem> despeckle = new List<ComboBoxItem>();
            despeckle.Add(new ComboBoxItem { Name = "No Despeckle", Value = "" });
            despeckle.Add(new ComboBoxItem { Name = "1", Value = " -8 1" });
            despeckle.Add(new ComboBoxItem { Name = "2", Value = " -8 2" });
            despeckle.Add(new ComboBoxItem { Name = "3", Value = " -8 3" });
            despeckle.Add(new ComboBoxItem { Name = "4", Value = " -8 4" });
            despeckle.Add(new ComboBoxItem { Name = "5", Value = " -8 5" });
            despeckle.Add(new ComboBoxItem { Name = "6", Value = " -8 6" });
            despeckle.Add(new ComboBoxItem { Name = "7", Value = " -8 7" });
            despeckle.Add(new ComboBoxItem { Name = "8", Value = " -8 8" });
            despeckle.Add(new ComboBoxItem { Name = "9", Value = " -8 9" });
            Despeckle = despeckle;

            // Entry k lists headings 1 through k, each name followed by its level, all separated
            // by "|". For "Heading 1,2,3", the quoted /bookmarkdepth value is Heading 1|1|Heading
            // 2|2|Heading 3|3. There is no empty entry, so any choice includes at least Heading 1.
            List<ComboBoxItem> dept = new List<ComboBoxItem>();
            dept.Add(new ComboBoxItem { Name = "Heading 1", Value = " /bookmarkdepth=\"Heading 1|1\"" });
            dept.Add(new ComboBoxItem { Name = "Heading 1,2", Value = " /bookmarkdepth=\"Heading 1|1|Heading 2|2\"" });
            dept.Add(new ComboBoxItem { Name = "Heading 1,2,3", Value = " /bookmarkdepth=\"Heading 1|1|Heading 2|2|Heading 3|3\"" });
            dept.Add(new ComboBoxItem { Name = "Heading 1,2,3,4", Value = " /bookmarkdepth=\"Heading 1|1|Heading 2|2|Heading 3|3|Heading 4|4\"" });
            dept.Add(new ComboBoxItem { Name = "Heading 1,2,3,4,5", Value = " /bookmarkdepth=\"Heading 1|1|Heading 2|2|Heading 3|3|Heading 4|4|Heading 5|5\"" });
            Dept = dept;

            // "Auto" has an empty Value, so choosing it produces no -r switch at all. Each other
            // entry puts its Name's number after " -r ".
            List<ComboBoxItem> dpi = new List<ComboBoxItem>();
            dpi.Add(new ComboBoxItem { Name = "Auto", Value = "", ToolTip = "The DPI will be determined from the original images in the PDF file." });
            dpi.Add(new ComboBoxItem { Name = "150", Value = " -r 150" });
            dpi.Add(new ComboBoxItem { Name = "200", Value = " -r 200" });
            dpi.Add(new ComboBoxItem { Name = "300", Value = " -r 300" });
            DPI = dpi;

            // All three entries carry a -j switch, including "Auto", unlike the DPI list where
            // "Auto" is empty.
            List<ComboBoxItem> extractImageMethod = new List<ComboBoxItem>();
            extractImageMethod.Add(new ComboBoxItem { Name = "Auto", Value = " -j 0", ToolTip = "This option will use native conversion if there is any text in the pdf, otherwise it will use convert to tiff." });
            extractImageMethod.Add(new ComboBoxItem { Name = "Convert to TIFF", Value = " -j 3", ToolTip = "This option will first convert the whole pdf file to a tiff image before generating a new pdf file with searchable text." });
            extractImageMethod.Add(new ComboBoxItem { Name = "Native", Value = " -j 4", ToolTip = "This option does not create a new pdf file, it simple converts the image part of the pdf to searchable text and leave the already searchable part intact." });
            ExtractImageMethod = extractImageMethod;

            // Each language's Value is " -h " followed by that entry's position in the list, from
            // English at 0 to Estonian at 22, for 23 entries in all. For example, Croatian at
            // position 10 yields " -h 10". Inserting an entry mid-list would not renumber the
            // Values, so every entry after it would no longer match its position.
            List<ComboBoxItem> welsavexOCRLanguages = new List<ComboBoxItem>();

            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "English", Value = " -h 0"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "German", Value = " -h 1"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "French", Value = " -h 2"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Russian", Value = " -h 3"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Swedish", Value = " -h 4"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Spanish", Value = " -h 5"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Italian", Value = " -h 6"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Russian English", Value = " -h 7"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Ukrainian", Value = " -h 8"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Serbian", Value = " -h 9"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Croatian", Value = " -h 10"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Polish", Value = " -h 11"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Danish", Value = " -h 12"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Portuguese", Value = " -h 13"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Dutch", Value = " -h 14"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Czech", Value = " -h 15"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Roman", Value = " -h 16"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Hungar", Value = " -h 17"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Bulgar", Value = " -h 18"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Slovenian", Value = " -h 19"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Latvian", Value = " -h 20"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Lithuanian", Value = " -h 21"});
            welsavexOCRLanguages.Add(new ComboBoxItem {Name = "Estonian", Value = " -h 22"});

            // This is the last assignment the constructor makes; once it runs, every property is
            // non-null.
            WelsavexOCRLanguages = welsavexOCRLanguages;
        }
    }
}
