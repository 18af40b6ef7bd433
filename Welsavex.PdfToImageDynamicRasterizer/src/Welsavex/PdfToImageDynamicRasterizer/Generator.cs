/*
 * Renders PDF pages to TIFF images with a PDF rasterizer library, while a Parser built in the
 * constructor supplies page details, text stripping, text checks and the page count.
 * CreatePageImage asks the Parser for details about one page and, unless text is kept, has it
 * write a stripped copy of the page into TempFolder. It then clamps the resolution and calls
 * GeneratePageImage, which always draws to "image.tif" in that folder, and copies the result to
 * the caller's path. TempFolder must be set before pages are rendered, and ResourceFolder before
 * any assembly has to be resolved. The static ConvertToTiff is a separate path that turns a whole
 * document into one multi-page TIFF in the system temp folder.
 */
using Welsavex.OCR.Definitions;
using Welsavex.OCR.Definitions.Interfaces;
using ceTe.DynamicPDF.Rasterizer;
using iTextSharp.text.pdf;
using System;
using System.IO;
using System.Reflection;
using Welsavex.Shared.AssemblyResolver;

namespace Welsavex.PdfToImageDynamicRasterizer
{
    public class Generator : IPdfToImage
    {
        /// <summary>
        /// Bit flags: 0x100 prints exception messages to the console, and 0x40 keeps the temporary
        /// stripped file.
        /// </summary>
        private int vDebugOutput;
        private string aTempFolder;
        private int vEndPage;
        private bool vIncludeText;
        /// <summary>
        /// Carries the page number from CreatePageImage to GeneratePageImage, so a direct
        /// GeneratePageImage call uses the page from the last CreatePageImage call.
        /// </summary>
        private int vPageNumber;
        private Parser Parser;
        private string vOwnerPassword = string.Empty;
        /// <summary>
        /// Once text stripping is attempted, this stays true for later calls on this instance until
        /// a strip fails. GeneratePageImage reads it to choose between rendering a whole file and
        /// rendering a single page.
        /// </summary>
        private bool vUseStrippedFile;

        /// <summary>
        /// The Parser is created here, so RemoveExistingText and the text and page queries work
        /// only after construction.
        /// </summary>
        public Generator(string source, int startPage, int endPage, int minResolution, int maxResolution, bool includeText, PdfReader r)
        {
            // The handler stays on the AppDomain until Dispose detaches it.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            StartPage = startPage;
            vEndPage = endPage;
            vOwnerPassword = string.Empty;
            MinResolution = minResolution;
            MaxResolution = maxResolution;
            vIncludeText = includeText;
            Parser = new Parser(source, r);
        }

        /// <summary>
        /// Looks for an assembly that could not be loaded in ResourceFolder, which must be set
        /// before the first failed load.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            return new Resolver().ResolveAssemblyFromFolder(args, ResourceFolder);
        }

        /// <summary>
        /// Returns true only if page details were read, an image was rendered and the copy to
        /// output exists. Any exception is caught and turned into false.
        /// </summary>
        public bool CreatePageImage(int pageNumber, string output)
        {
            vPageNumber = pageNumber;
            bool result = false;
            // The temporary stripped-page path, for example "C:\tmp\3.tif" for TempFolder "C:\tmp"
            // and page 3 on Windows.
            string outputPath = TempFolder + Path.DirectorySeparatorChar + pageNumber + ".tif";
            int pageDpi = 200;
            try
            {
                result = Parser.GetPageDetails(pageNumber);
                if (result)
                {
                    if (!vIncludeText)
                    {
                        result = Parser.StripPdfText(outputPath, pageNumber, StartPage);
                        vUseStrippedFile = true;
                    }

                    if (result)
                    {
                        // Clamps the page's own dpi into the configured range. With Min 150 and
                        // Max 300, a PageDpi of 400 gives 300 and a PageDpi of 100 gives 150.
                        pageDpi = Math.Max(MinResolution, Parser.PageDpi);
                        pageDpi = Math.Min(MaxResolution, pageDpi);
                        if (vUseStrippedFile)
                        {
                            // The stripped file is passed as the source, so it is rasterized as a
                            // whole document.
                            result = GeneratePageImage(output, outputPath, TempFolder, pageDpi, Parser.BitsPerComponent, vOwnerPassword) == 1;
                        }
                        else
                        {
                            result = GeneratePageImage(output, Parser.SourceFilePath, TempFolder, pageDpi, Parser.BitsPerComponent, vOwnerPassword) == 1;
                        }
                    }
                    else
                    {
                        // When stripping reports failure, the source page is rendered instead, at
                        // a fixed 300 dpi and 24 bits per component rather than the clamped page
                        // values.
                        vUseStrippedFile = false;
                        result = GeneratePageImage(output, Parser.SourceFilePath, TempFolder, 300, 24, vOwnerPassword) == 1;
                    }
                }

                // If the page details could not be read, result is already false and nothing is
                // copied.
                if (result)
                {
                    // Every GeneratePageImage call writes to "image.tif" in TempFolder, so the
                    // copy takes the most recent render.
                    File.Copy(TempFolder + Path.DirectorySeparatorChar + "image.tif", output, true);
                    if (!File.Exists(output))
                    {
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                if ((vDebugOutput & 256) > 0)
                {
                    System.Console.WriteLine(ex.Message);
                }
                result = false;
            }
            // Runs after both success and failure, so the stripped temp file is removed either way
            // unless debug bit 0x40 is set.
            ClearOutputFile(outputPath);
            return result;
        }

        private void ClearOutputFile(String OutputPath)
        {
            // With DebugOutput set to 64, for example, the stripped file is left in TempFolder for
            // inspection.
            bool debug = (vDebugOutput & 0x40) != 0;
            if (!debug)
            {
                if (File.Exists(OutputPath))
                {
                    try
                    {
                        File.Delete(OutputPath);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Returns 1 after drawing to "image.tif" in tempFolder, and 0 on a bad password or a load
        /// failure. Other exceptions reach the caller, and the finally block disposes the
        /// rasterizer and input in every case.
        /// </summary>
        public int GeneratePageImage(string output, string source, string tempFolder, int dpi, int bpc, string ownerPassword)
        {
            TiffImageFormat tiffformat = null;
            int result = 0;
            InputPdf _inPdf = null;
            PdfRasterizer _raster = null;

            try
            {
                PdfRasterizer.AddLicense(@"");
                _inPdf = new InputPdf(source, ownerPassword);

                if (vUseStrippedFile)
                {
                    _raster = new PdfRasterizer(_inPdf);
                }
                else
                {
                    // The source file holds every page, so vPageNumber is also given to the
                    // rasterizer when the file is not a stripped copy.
                    _raster = new PdfRasterizer(_inPdf, this.vPageNumber, 1);
                }

                TiffMonochromeColorFormat monochromeFormat = null;
                // A depth of 1 gives CCITT Group 4 monochrome, and any other depth gets the
                // LZW-compressed TIFF format.
                if (bpc == 1)
                {
                    monochromeFormat = new TiffMonochromeColorFormat(TiffMonochromeCompressionType.CcittGroup4);
                    tiffformat = new TiffImageFormat(monochromeFormat);
                }
                else
                {
                    tiffformat = new TiffImageFormat(TiffColorFormat.Rgb);
                    tiffformat = ImageFormat.TiffWithLzw;
                }
                // The image size always comes from the first page of the input, even when a later
                // page of the source file is being rendered.
                var gwidth = _inPdf.Pages[0].Width;
                var gheight = _inPdf.Pages[0].Height;

                FixedImageSize imgSize = new FixedImageSize(gwidth, gheight, dpi, dpi, UnitType.Pixels);
                _raster.Draw(tempFolder + Path.DirectorySeparatorChar + "image.tif", tiffformat, imgSize);

                result = 1;

            }
            catch (InvalidPasswordException e_invalidpass)
            {
                if ((vDebugOutput & 256) > 0)
                {
                    System.Console.WriteLine(e_invalidpass.Message);
                }
                // This message is printed whatever the debug flags are.
                System.Console.WriteLine("Invalid password.");
                result = 0;
            }
            catch (DocumentLoadException f_invalidPDF)
            {
                if ((vDebugOutput & 256) > 0)
                {
                    System.Console.WriteLine(f_invalidPDF.Message);
                }
                result = 0;
            }
            finally
            {
                if (_raster != null)
                {
                    _raster.Dispose();
                }

                if (_inPdf != null)
                {
                    _inPdf.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Converts a given PDF file to the TIFF format.
        /// </summary>
        public static string ConvertToTiff(string source, string ownerPassword, string compression, int resolution)
        {
            ImageFormat imageFormat = null;
            ImageSize imageSize = null;
            string result;
            try
            {
                PdfRasterizer.AddLicense(@"");

                var pdfin = new InputPdf(source, ownerPassword);
                PdfRasterizer _raster = new PdfRasterizer(pdfin);
                // The input is upper-cased, so the labels are too. Any other value falls through
                // to the CCITT Group 4 monochrome default.
                switch (compression.ToUpper())
                {
                    case "COMPRESSIONLZW":
                        imageFormat = ImageFormat.TiffWithLzw;
                        break;

                    case "COMPRESSIONCCITT4":
                    default:
                        var mono = new TiffMonochromeColorFormat(TiffMonochromeCompressionType.CcittGroup4, DitheringAlgorithm.None, 50);
                        imageFormat = new TiffImageFormat(mono);
                        break;
                }
                // Only 72, 96, 150, 300 and 600 map to their own size. Any other value, such as
                // 200, falls back to 300 dpi.
                switch (resolution)
                {
                    case 72:
                        imageSize = ImageSize.Dpi72;
                        break;

                    case 96:
                        imageSize = ImageSize.Dpi96;
                        break;

                    case 150:
                        imageSize = ImageSize.Dpi150;
                        break;

                    case 300:
                        imageSize = ImageSize.Dpi300;
                        break;

                    case 600:
                        imageSize = ImageSize.Dpi600;
                        break;

                    default:
                        imageSize = ImageSize.Dpi300;
                        break;
                }

                // A random file name keeps concurrent conversions from writing to the same
                // temporary file.
                string outputTempPath = Path.GetTempPath() + Path.GetRandomFileName() + "_dynamicTemp.tif";

                _raster.DrawToMultiPageTiff(outputTempPath, imageFormat as TiffImageFormat, imageSize);

                result = outputTempPath;

            }
            catch (PdfRasterizerException pex)
            {
                Console.WriteLine(pex.Message + Environment.NewLine + pex.StackTrace);
                result = String.Empty;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                result = String.Empty;
            }
            return result;
        }

        /// <summary>
        /// Both text checks pass the page number straight to the Parser.
        /// </summary>
        public bool ContainsVisibleText(int pageNumber)
        {
            return Parser.PageContainsVisibleText(pageNumber);
        }

        public bool ContainsHiddenText(int pageNumber)
        {
            return Parser.PageContainsHiddenText(pageNumber);
        }

        #region IPdfToImage

        public int PageCount
        {
            get { return Parser.PageCount; }
        }

        public PdfReader PdfReader
        {
            get { return Parser.PdfReader; }
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Only detaches the assembly resolver that the constructor attached.
        /// </summary>
        public void Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
        }
        #endregion

        #region Public parameters

        public int DebugOutput
        {
            set { vDebugOutput = value; }
        }

        public string TempFolder
        {
            get { return aTempFolder; }
            set { aTempFolder = value; }
        }

        public string ResourceFolder { get; set; }

        /// <summary>
        /// Write-only, and the value is forwarded to the Parser rather than stored here.
        /// </summary>
        public bool RemoveExistingText
        {
            set { Parser.RemoveExistingText = value; }
        }

        public int MinResolution { get; set; }

        public int MaxResolution { get; set; }

        public int StartPage { get; set; }

        public bool containsJBIG2
        {
            get
            {
                return false;
            }

            set
            {
            }
        }

        #endregion
    }
}
