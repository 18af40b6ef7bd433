/*
 * Converts a PDF named on the command line into one multi-page TIFF. Main reads the options into
 * static fields, creates a GUID-named temp folder and calls ConvertPdf. ConvertPdf either renders
 * pages with the DynamicPDF rasterizer as LZW or Group 4 TIFF, or, when the compression option is
 * "TIFF", hands off to ConvertToTiff, which renders each page to an image through Generator and
 * joins them with GDI+. In trial mode BrandImage first writes a text image and a small PDF into
 * the temp folder, which go ahead of the document's pages. All state is static, so Main must set
 * the options and temp paths before ConvertPdf runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Drawing.Imaging;


using ceTe.DynamicPDF.Rasterizer;
using iTextSharp.text.pdf;
using Welsavex.PdfToImageDynamicRasterizer;

namespace pdf2tiff
{
    
    public class pdf2tiff
    {
        private enum MessageTypes
        {
            PROCESSING,
            INFORMATION,
            WARNING,
            ERROR,
            FATAL_ERROR,
            BANNER,
            CONVERSION_ERROR
        }

        public static bool IsPE;
        private static string VersionNumber = "1.0.0";
        private static string VersionDate = "01/14/2009";

        /// <summary>
        /// Starts true; while true, both conversion paths put the branding output from BrandImage
        /// ahead of the document's pages.
        /// </summary>
        public static bool IsTrial = true;
        private static string BuildDateCheck = "7683835194008931012";
        private static bool IsVerbose = false;
        /// <summary>
        /// Chooses the output path: "LZW" (the default) or "G4" go through the rasterizer, and
        /// "TIFF" goes through ConvertToTiff.
        /// </summary>
        private static string Compression = "LZW";
        /// <summary>
        /// Resolution for both axes; ConvertToTiff raises anything below 150 to 150.
        /// </summary>
        private static int iDPI = 200;

        private static string inputfilevar = null;
        private static string PasswordVar = null;
        private static string outputDirectory = null;
        /// <summary>
        /// Set by Main inside tempDir; BrandImage writes both temp files, so they must be assigned
        /// before any conversion.
        /// </summary>
        private static string tempImageFile = null;
        private static string tempPdfFile = null;
        private static string fileOutput = null;
        private static bool bExtendedExitCode = false;
        private static bool bCreateDir = false;
        /// <summary>
        /// A value of 0 means unset; see the range rule in ConvertPdf.
        /// </summary>
        private static int fromPag = 0;
        private static int toPag = 0;
        private static string tempDir = String.Empty;

        //Command Line allowed these parameters
        private static CommandLine.Utility.Arguments CommandLine;

        static void Main(string[] args)
        {
            // Lets a failed load of the rasterizer assembly be answered from the lib folder by
            // GetAssemblyResolve.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(GetAssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(GetAssemblyResolve);

            try
            {
                //Retreive values passed on command line

                CommandLine = new CommandLine.Utility.Arguments(args);

                if (CommandLine["inputfile"] != null)
                    inputfilevar = CommandLine["inputfile"];

                // If inputfile was not given, inputfilevar is still null and the FileInfo
                // constructor throws, which the outer catch prints.
                FileInfo inputfile = new FileInfo(inputfilevar);
                // The output goes next to the input file unless outputdir overrides it.
                outputDirectory = inputfile.Directory.ToString();

                if (CommandLine["verbose"] != null)
                    IsVerbose = true;

                if (CommandLine["createdir"] != null)
                    bCreateDir = true;

                if (CommandLine["fileoutput"] != null)
                    fileOutput = CommandLine["fileoutput"];

                if (CommandLine["password"] != null)
                    PasswordVar = CommandLine["password"];

                if (CommandLine["outputdir"] != null)
                {
                    outputDirectory = CommandLine["outputdir"];
                    // CreateDirectory does nothing for a folder that exists, so this only creates
                    // one when createdir is set; otherwise the message is printed and the run
                    // continues with that path.
                    if (Directory.Exists(outputDirectory) || bCreateDir)
                    {
                        Directory.CreateDirectory(outputDirectory);
                    }
                    else
                    {
                        Console.WriteLine("Output directory does not exist.");
                    }
                }

                if (CommandLine["compression"] != null)
                    Compression = CommandLine["compression"];

                // A value that is not a number makes Convert.ToInt32 throw FormatException, which
                // ends the run through the outer catch.
                if (CommandLine["DPI"] != null)
                    iDPI = Convert.ToInt32(CommandLine["DPI"]);

                if (CommandLine["frompage"] != null)
                    fromPag = Convert.ToInt32(CommandLine["frompage"]);

                if (CommandLine["topage"] != null)
                    toPag = Convert.ToInt32(CommandLine["topage"]);

                // GetTempPath ends with a separator, so appending a new GUID gives a fresh
                // subfolder; the empty-it branch covers the unlikely case that it already exists.
                tempDir = Path.GetTempPath() + Guid.NewGuid().ToString();
                if (!Directory.Exists(tempDir))
                    Directory.CreateDirectory(tempDir);
                else
                    EmptyDirectory(tempDir);

                //Check for expired trial
                LicenseManager objLicenseManager = new LicenseManager();
                objLicenseManager.ReadLicence();

                // Fixed names are possible because each run has its own tempDir.
                tempPdfFile = Path.Combine(tempDir, "trial.pdf");
                tempImageFile = Path.Combine(tempDir, "trial.png");

                ConvertPdf(inputfile);

                // After the TIFF path these files are already gone, since ConvertToTiff empties
                // and removes tempDir in its finally block.
                if (File.Exists(tempPdfFile))
                {
                    File.Delete(tempPdfFile);
                }

                if (File.Exists(tempImageFile))
                {
                    File.Delete(tempImageFile);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Answers every failed assembly lookup with the rasterizer build that matches the process,
        /// whatever name was requested.
        /// </summary>
        private static Assembly GetAssemblyResolve(object sender, ResolveEventArgs args)
        {
            string strFileName = string.Empty;
            object oClassHelper = new pdf2tiff();
            string strCodeBase = oClassHelper.GetType().Assembly.CodeBase.ToString();

            string strPath = strCodeBase.Substring(strCodeBase.IndexOf("file:///") + 8);
            strPath = strPath.Substring(0, strPath.IndexOf("pdf2tiff.exe")) + "lib\\";

            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, which picks the x86 or
            // x64 file.
            if (IntPtr.Size == 4)
            {
                strFileName = strPath + "ceTe.DynamicPDF.Rasterizer.35.x86.dll";
            }
            else if (IntPtr.Size == 8)
            {
                strFileName = strPath + "ceTe.DynamicPDF.Rasterizer.35.x64.dll";
            }

            if (!string.IsNullOrEmpty(strFileName))
            {
                return Assembly.LoadFrom(strFileName);
            }
            return null;
        }

        /// <summary>
        /// Builds a PdfRasterizer over the chosen pages, optionally opening the input with a
        /// password, and draws one multi-page TIFF to the path from ConvertTifPath. Any exception
        /// prints its message and ends the process with exit code 1.
        /// </summary>
        private static void ConvertPdf(FileInfo f)
        {
            PdfRasterizer rasterizer = null;
            try
            {
                // Case-sensitive, so only "TIFF" selects the GDI+ path.
                if (Path.GetFileNameWithoutExtension(Compression) == "TIFF")
                {
                    ConvertToTiff(f);
                    return;
                }

                if (IsVerbose)
                {
                    WriteMessage(MessageTypes.INFORMATION, "Converting file", "", "");
                }

                Directory.Exists(BuildDateCheck);

                if (IsTrial)
                {
                    // BrandImage must run first, because the rasterizer is opened on the branding
                    // PDF it writes, and the input's pages are appended after it.
                    BrandImage();
                    rasterizer = new PdfRasterizer(tempPdfFile);
                    // Without topage, or with a range that runs backwards, the whole document is
                    // used. This includes the defaults of 0 and 0, so leaving out frompage and
                    // topage converts every page; equal pages give that one page.
                    if (toPag == 0 || toPag < fromPag)
                    {
                        if (PasswordVar == null)
                        {
                            rasterizer.AppendPdf(f.FullName);
                        }
                        else
                        {
                            InputPdf inputPdf = new InputPdf(f.FullName, PasswordVar);
                            rasterizer.AppendPdf(inputPdf);
                        }
                    }
                    else
                    {
                        if (PasswordVar == null)
                        {
                            // The third argument is a page count. For example, frompage 3 and
                            // topage 5 give 5 - 3 + 1 = 3 pages, starting at page 3.
                            rasterizer.AppendPdf(f.FullName, fromPag, toPag - fromPag + 1);
                        }
                        else
                        {
                            InputPdf inputPdf = new InputPdf(f.FullName, PasswordVar);
                            rasterizer.AppendPdf(inputPdf, fromPag, toPag - fromPag + 1);
                        }
                    }
                }
                else
                {
                    // Without trial, the rasterizer is opened directly on the input, so only the
                    // document's own pages are drawn.
                    if (toPag == 0 || toPag < fromPag)
                    {
                        if (PasswordVar == null)
                        {
                            rasterizer = new PdfRasterizer(f.FullName);
                        }
                        else
                        {
                            InputPdf inputPdf = new InputPdf(f.FullName, PasswordVar);
                            rasterizer = new PdfRasterizer(inputPdf);
                        }
                    }
                    else
                    {
                        if (PasswordVar == null)
                        {
                            rasterizer = new PdfRasterizer(f.FullName, fromPag, toPag - fromPag + 1);
                        }
                        else
                        {
                            InputPdf inputPdf = new InputPdf(f.FullName, PasswordVar);
                            rasterizer = new PdfRasterizer(inputPdf, fromPag, toPag - fromPag + 1);
                        }
                    }
                }

                DpiImageSize imageSize = new DpiImageSize(iDPI, iDPI);
                // The "LZW" test is case-sensitive and the "G4" test is not. Any other value
                // matches neither branch and draws nothing.
                if (Path.GetFileNameWithoutExtension(Compression) == "LZW")
                {
                    rasterizer.DrawToMultiPageTiff(ConvertTifPath(f), ceTe.DynamicPDF.Rasterizer.ImageFormat.TiffWithLzw, imageSize);
                }
                else if (Compression.ToUpper() == "G4")
                {
                    rasterizer.DrawToMultiPageTiff(ConvertTifPath(f), ceTe.DynamicPDF.Rasterizer.ImageFormat.TiffWithCcitGroup4, imageSize);
                }

                if (rasterizer != null)
                {
                    rasterizer.Dispose();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Renders each page to a temporary TIFF, re-saves the pages as frames of one GDI+
        /// multi-frame TIFF, and returns false if anything throws. The finally block always
        /// disposes the frame bitmap and clears and removes tempDir.
        /// </summary>
        public static bool ConvertToTiff(FileInfo File)
        {
            Bitmap img = null;
            try
            {
                int frameCount = 0;
                System.Drawing.Imaging.Encoder enc = System.Drawing.Imaging.Encoder.SaveFlag;
                // Two slots: the save flag, and the compression scheme for the frame being
                // written.
                EncoderParameters ep = new EncoderParameters(2);
                ImageCodecInfo info = GetEncoderInfo("image/tiff");

                Console.WriteLine("Converting to tiff file...");

                PdfReader reader = new PdfReader(File.FullName);
                string newName = ConvertTifPath(File);

                if (IsTrial)
                {
                    BrandImage();
                    // frameCount is 0 here, so the branding image always becomes the first frame,
                    // saved with LZW. Every page after it then goes through the SaveAdd branch.
                    if (frameCount == 0)
                    {
                        ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(enc, (long)EncoderValue.MultiFrame);
                        ep.Param[1] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW);
                        img = (Bitmap)Image.FromFile(tempImageFile);
                        img.Save(newName, info, ep);
                        frameCount++;
                    }
                }

                //Count Totals Pages in PDf
                int numberOfPages = reader.NumberOfPages;

                // Any DPI under 150 is raised to 150 before it is passed to Generator.
                if (iDPI < 150)
                    iDPI = 150;

                // A page range is taken as in ConvertPdf; without one every page is converted.
                int firstPage = 1, lastPage = numberOfPages;
                if (toPag != 0 && toPag >= fromPag)
                {
                    firstPage = fromPag;
                    // The last page is capped at the document's length. For example, topage 50 on
                    // a 10-page file gives pages frompage through 10.
                    lastPage = Math.Min(toPag, numberOfPages);
                }

                Generator g = new Generator(File.FullName, firstPage, lastPage, 150, iDPI, true, reader);
                g.TempFolder = tempDir;
                List<string> OutputFiles = new List<string>();

                for (int j = firstPage; j <= lastPage; j++)
                {
                    string pBase = Path.Combine(tempDir, "page" + j + ".tif");
                    // Pages the generator fails on are skipped without a message, so the output
                    // can have fewer frames than the range.
                    if (!g.CreatePageImage(j, pBase))
                        continue;

                    OutputFiles.Add(pBase);
                    // Image.FromFile keeps the file open until Dispose, so the page is disposed
                    // before the temp folder is emptied.
                    Image page = Image.FromFile(pBase);

                    if (frameCount == 0)
                    {
                        ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(enc, (long)EncoderValue.MultiFrame);
                        ep.Param[1] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)GetCompressionType(pBase));
                        // A clone is kept as the multi-frame writer, because the page image itself
                        // is disposed a few lines below.
                        img = (Bitmap)page.Clone();
                        img.Save(newName, info, ep);
                    }
                    else
                    {
                        // FrameDimensionPage adds a further frame to the file opened by the first
                        // Save. Each frame keeps the compression its page TIFF already had.
                        ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(enc, (long)EncoderValue.FrameDimensionPage);
                        ep.Param[1] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)GetCompressionType(pBase));
                        img.SaveAdd(page, ep);
                    }

                    frameCount++;
                    page.Dispose();

                    if (IsVerbose)
                        Console.WriteLine("Page {0} written to {1}", j.ToString(), newName);
                }

                // The Flush flag closes the multi-frame file. It is skipped when no frame was ever
                // saved.
                ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(enc, (long)EncoderValue.Flush);
                if (img != null)
                    img.SaveAdd(ep);
                reader.Close();

                if (OutputFiles.Count <= 0)
                    Console.WriteLine("No pages were converted.");
            }
            catch (Exception ex)
            {
                Console.Write("While converting to tiff file: " + ex.Message);
                return false;
            }
            finally
            {
                if (img != null)
                    img.Dispose();
                EmptyDirectory(tempDir);
                try
                {
                    Directory.Delete(tempDir);
                }
                catch (Exception)
                {
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes the files and subfolders of a folder, ignoring any that cannot be removed, such
        /// as ones still open. The folder itself stays.
        /// </summary>
        public static void EmptyDirectory(string inputDir)
        {
            DirectoryInfo df = new DirectoryInfo(inputDir);
            foreach (var file in df.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception ex)
                {
                }
            }
            foreach (var dir in df.GetDirectories())
            {
                try
                {
                    dir.Delete(true);
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Returns the GDI+ encoder value of the compression scheme already stored in a page TIFF,
        /// so each frame is re-saved with the same scheme the generator used.
        /// </summary>
        public static int GetCompressionType(string imagePath)
        {
            Image oImage = System.Drawing.Image.FromFile(imagePath);
            // Tag 0x103 is the TIFF Compression tag. If it is absent, IndexOf gives -1, the array
            // access throws, and ConvertToTiff's catch reports it.
            PropertyItem pi = oImage.PropertyItems[System.Array.IndexOf(oImage.PropertyIdList, 0x103)];
            int nType = System.BitConverter.ToInt16(pi.Value, 0);
            oImage.Dispose();

            // The tag holds 4 for CCITT Group 4 and 5 for LZW; the encoder numbers them otherwise.
            return (int)(nType == 4 ? EncoderValue.CompressionCCITT4 : nType == 5 ? EncoderValue.CompressionLZW : EncoderValue.CompressionNone);
        }

        /// <summary>
        /// Linear search of the installed GDI+ encoders by exact MIME type. It throws if none
        /// matches.
        /// </summary>
        public static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            // Get image codecs for all image formats
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();

            // Find the correct image codec
            for (int i = 0; i <= codecs.Length - 1; i++)
            {
                if (codecs[i].MimeType == mimeType)
                {
                    return codecs[i];
                }
            }

            // If no valid codec is found throw an error
            throw new Exception(mimeType + " mime type not found in ImageCodecInfo");
        }

        /// <summary>
        /// Writes the trial text as an image to tempImageFile, then writes a PDF to tempPdfFile
        /// holding that image. Callers rely on both files existing afterwards.
        /// </summary>
        private static void BrandImage()
        {
            string str = "Trial Version\r\n";
            str += "www.converter.example\r\n";
            str += "Trial use only\r\n";

            Bitmap bitmap = new Bitmap(1, 1);

            int i = 0;
            int j = 0;

            Font font = new Font("MS Gothic", 20, FontStyle.Bold, GraphicsUnit.Pixel);
            System.Drawing.Graphics threeDGraphics = Graphics.FromImage(bitmap);
            // The text is measured on a throwaway 1x1 bitmap so the real bitmap can be sized to
            // fit it exactly.
            SizeF size = threeDGraphics.MeasureString(str, font);

            i = (int)size.Width;

            size = threeDGraphics.MeasureString(str, font);

            j = (int)size.Height;

            // Resizing gives a bitmap of the measured size, which is then cleared to white before
            // the gray text is drawn.
            bitmap = new Bitmap(bitmap, new Size(i, j));

            threeDGraphics = Graphics.FromImage(bitmap);
            threeDGraphics.Clear(System.Drawing.Color.White);

            threeDGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            threeDGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            threeDGraphics.DrawString(str, font, new SolidBrush(System.Drawing.Color.FromArgb(102, 102, 102)), 0, 0);

            threeDGraphics.Flush();
            bitmap.Save(tempImageFile);

            iTextSharp.text.Document document =
            new iTextSharp.text.Document(iTextSharp.text.PageSize.Letter.Rotate(), 0, 0, 0, 0);

            System.IO.FileStream fsSave = new System.IO.FileStream(tempPdfFile, System.IO.FileMode.Create);

            iTextSharp.text.pdf.PdfWriter.GetInstance(document, fsSave);
            document.Open();
            var bImg = iTextSharp.text.Image.GetInstance(tempImageFile);
            // The rectangle is the image's height plus 20 by its width plus 20, in that order.
            var rect = new iTextSharp.text.Rectangle(bImg.Height + 20, bImg.Width + 20);
            document.SetPageSize(rect);
            document.Add(bImg);
            document.Close();
            // The stream is closed after the document so the rasterizer can open tempPdfFile
            // afterwards.
            fsSave.Close();
        }

        /// <summary>
        /// Builds the output path in outputDirectory. Without fileoutput it is the input name with
        /// ".tif". Otherwise %filename% or %FILENAME% in fileoutput is replaced by the input name
        /// without its extension. For example, input report.pdf with "%filename%_out.tif" gives
        /// report_out.tif.
        /// </summary>
        private static string ConvertTifPath(FileInfo f)
        {
            string strTifPath = "";
            string newName = fileOutput;

            if (fileOutput == null)
            {
                strTifPath = Path.Combine(outputDirectory, Path.GetFileNameWithoutExtension(f.FullName) + ".tif");
            }
            else
            {
                newName = fileOutput.Replace("%filename%", Path.GetFileNameWithoutExtension(f.FullName));
                newName = newName.Replace("%FILENAME%", Path.GetFileNameWithoutExtension(f.FullName));
                strTifPath = Path.Combine(outputDirectory, newName);
            }

            // Printed as INFORMATION, so it shows whether or not verbose is set.
            WriteMessage(MessageTypes.INFORMATION, "Output file: " + strTifPath, "", "");
            return strTifPath;
        }

        /// <summary>
        /// Prints a line for every type except BANNER, with the version number and date in
        /// parentheses. ERROR and FATAL_ERROR end the process.
        /// </summary>
        private static void WriteMessage(MessageTypes MessageType, string MessageText, string MessageObject, string MessageID)
        {
            // An empty object is shown as "-" so the columns of the line stay aligned.
            if (MessageObject == "")
            {
                MessageObject = "-" + MessageObject;
            }

            if (MessageType != MessageTypes.BANNER)
            {
                Console.WriteLine("{0}: {1} {2} {3} ({5} {4})", MessageType, MessageText, MessageObject, MessageID, VersionDate, VersionNumber);
            }

            switch (MessageType)
            {
                // ERROR exits with 1000 when bExtendedExitCode is set and with 1 otherwise.
                // FATAL_ERROR always exits with 1.
                case MessageTypes.ERROR:
                    if (bExtendedExitCode)
                    {
                        Environment.Exit(1000);
                    }
                    else
                    {
                        Environment.Exit(1);
                    }
                    break;
                case MessageTypes.FATAL_ERROR:
                    Environment.Exit(1);
                    break;
                case MessageTypes.BANNER:
                    Console.WriteLine(MessageText);
                    break;
            }
        }

    }
}
