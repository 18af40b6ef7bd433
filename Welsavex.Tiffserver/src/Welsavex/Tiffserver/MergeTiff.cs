using BitMiracle.LibTiff.Classic;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Welsavex.Tiffserver
{
    class MergeTiff
    {
        string mergeOutput = string.Empty;
        Bitmap mergeFile = null;
        private string TempPath = null;
        int nextFrame = 0;

        bool IsTrial = true;


        #region Constructors
        public MergeTiff()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Merges the TIFFs found directly in a folder (subfolders are not searched).
        /// The only criteria for selecting files is that they have a .tif or .tiff extension.
        /// The merged file is written to the temp path and named after the source folder.
        /// </summary>
        /// <param name="source">The source folder.</param>
        /// <param name="TempPath">The folder in which the merged file is written.</param>
        /// <param name="repair">Passed on to the merge.</param>
        /// <returns>The path of the merged file, or null if the merge failed.</returns>
        public string MergeTiffFiles(string source, string TempPath, bool repair)
        {
            #region Input Validation

            string filename;

            try
            {
                if (Directory.Exists(source))
                {
                    List<string> acceptedImages = new List<string> { ".tif", ".tiff" };
                    // The extension is lower-cased before the match, so ".TIF" and ".Tiff" are
                    // accepted too. Files in subfolders are never read. They are taken in name
                    // order, which the file system does not promise everywhere.
                    IEnumerable<string> imageFiles = Directory.GetFiles(source, "*.*", SearchOption.TopDirectoryOnly)
                                                              .Where(s => acceptedImages.Contains(Path.GetExtension(s).ToLower())).OrderBy(s => s);

                    if (imageFiles == null || imageFiles.Count() == 0)
                    {
                        Console.WriteLine("No source files to merge.");
                        DisposeAll(1);
                    }

                    // The output is named after the source folder. For example, a source of
                    // C:\scans\batch7 gives TempPath\batch7.tiff.
                    filename = Path.Combine(TempPath, Path.GetFileName(source) + ".tiff");
                    bool dolables = false;
                    // This must be set before the join, because JoinTiffImagesCP writes its
                    // converted temporary TIFFs into this folder.
                    this.TempPath = TempPath;
                    if (JoinTiffImagesCP(imageFiles, filename, dolables, repair))
                    {
                        if (mergeFile != null)
                        {
                            mergeFile.Dispose();
                            mergeFile = null;
                        }

                        return filename;
                    }
                    else
                    {
                        if (mergeFile != null)
                        {
                            mergeFile.Dispose();
                            mergeFile = null;
                        }
                        DisposeAll(1);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("The image files in {0} failed to merge.{1}{2}", source, Environment.NewLine, e.Message);
                DisposeAll(1);
            }

            return null;
            #endregion
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Releases the held bitmap and clears the field, so repeated calls do nothing more.
        /// </summary>
        private void DisposeAll(int i)
        {
            if (mergeFile != null)
            {
                mergeFile.Dispose();
                mergeFile = null;
            }
        }

        /// <summary>
        /// Combines Tiff images into a new file.
        /// </summary>
        /// <param name="imageFiles">The list of images files to join.  Note: The application does not sort
        /// the list of image files outputs the merged image in the order provided.</param>
        /// <param name="outFile">Name and location for the outputted image file.</param>
        /// <param name="doLabels">Not used.</param>
        /// <returns>true if the image was successfully saved</returns>
        public bool JoinTiffImagesCP(IEnumerable<string> imageFiles, string outFile, bool doLabels, bool repair)
        {
            // Every Count, ElementAt and Last call runs the directory query again.
            int imgCount = imageFiles.Count();
            List<string> argArray = new List<string>();
            // A single input is copied unchanged, and any existing output file is overwritten.
            if (imageFiles.Count() == 1)
            {
                File.Copy(imageFiles.ElementAt(0), outFile, true);
                return true;
            }

            // The option flags go first, then the input files in the order given, and the output
            // path is added last.
            argArray.Add("-x");
            argArray.Add("-i");
            string lastImg = imageFiles.Last();
            int i = 0;
            foreach (string s in imageFiles)
            {
                // The index starts at 1 and is added to temporary names, so inputs with the same
                // base name stay apart. For example, a.png and a.jpg become a1.tiff and a2.tiff.
                i++;
                Image img = null;
                try
                {
                    // Valid TIFFs are passed through as they are. Other readable images are
                    // converted to LZW-compressed TIFFs. Files that are neither are left out of
                    // the merge.
                    if (TiffJunctionHelper.IsValidTiff(s))
                    {
                        argArray.Add(s);
                    }
                    else if (TiffJunctionHelper.IsValidImage(s))
                    {
                        var myEncoder = System.Drawing.Imaging.Encoder.Compression;
                        EncoderParameters myEncoderParameters = new EncoderParameters(1);
                        ImageCodecInfo tiffEncoder = GetEncoderInfo("image/tiff");

                        img = Image.FromFile(s);

                        myEncoderParameters.Param[0] = new EncoderParameter(myEncoder, (long)EncoderValue.CompressionLZW);
                        string temp = Path.Combine(TempPath, Path.GetFileNameWithoutExtension(s) + i + ".tiff");
                        img.Save(temp, tiffEncoder, myEncoderParameters);
                        argArray.Add(temp);
                    }

                    // Dispose releases the lock Image.FromFile holds on the source file.
                    if (img != null)
                    {
                        img.Dispose();
                    }
                }
                catch (Exception)
                {
                    // A failure on any single file stops the whole join and reports false.
                    if (img != null)
                        img.Dispose();
                    return false;
                }
            }

            argArray.Add(outFile);

            try
            {
                int progStatus = BitMiracle.TiffCP.Program.MergeTiffFiles(argArray.ToArray());
                // A nonzero status from TiffCP means the merge failed.
                if (progStatus != 0)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a notice page to be added when TiffJunction is in evaluation mode.
        /// </summary>
        private void CreateBitmapImage(string outFile)
        {
            string s = "  This document was generated with an evaluation version of TIFF Junction.\n";
            s += "Documents generated with the fully licensed version do not include this page.\n\n\n";
            s += "\t\t\thttp: //www.tiffvendor.example";

            // This 1x1 bitmap only supplies a Graphics for measuring the text. It is then rebuilt
            // at the measured size.
            Bitmap bmp = new Bitmap(1, 1);
            int width = 0;
            int height = 0;

            Font font = new Font("Arial", 20, FontStyle.Bold, GraphicsUnit.Pixel);
            Graphics graphics = Graphics.FromImage(bmp);

            // The measured sizes are truncated to whole pixels.
            width = (int)graphics.MeasureString(s, font).Width;
            height = (int)graphics.MeasureString(s, font).Height;
            bmp = new Bitmap(bmp, new Size(width, height));
            graphics = Graphics.FromImage(bmp);
            graphics.Clear(Color.White);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            graphics.DrawString(s, font, new SolidBrush(Color.FromArgb(102, 102, 102)), 0, 0);
            graphics.Flush();
            // The clone is kept in mergeFile, and DisposeAll or MergeTiffFiles later release it.
            mergeFile = (Bitmap)bmp.Clone();
            ImageCodecInfo myImageCodecInfo = GetEncoderInfo("image/tiff");
            System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.SaveFlag;
            EncoderParameters myEncoderParameters = new EncoderParameters(1);

            // Save the first page (frame).
            myEncoderParameters.Param[0] = new EncoderParameter(myEncoder, (long)EncoderValue.MultiFrame);
            mergeFile.Save(outFile, myImageCodecInfo, myEncoderParameters);

            nextFrame++;

            bmp.Dispose();
        }

        /// <summary>
        /// Returns the first installed encoder whose MIME type matches exactly, and throws if there
        /// is none.
        /// </summary>
        private ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            throw new Exception(mimeType + " mime type not found in ImageCodecInfo");
        }

        /// <summary>
        /// Returns true at the first opaque pixel whose channels differ. Fully transparent pixels
        /// are skipped. In the worst case every pixel is read through GetPixel.
        /// </summary>
        private static bool IsColored(Image img)
        {
            using (Bitmap bmp = new Bitmap(img))
            {
                for (int y = 0; y < img.Height; y++)
                {
                    for (int x = 0; x < img.Width; x++)
                    {
                        Color clr = bmp.GetPixel(x, y);

                        // transparent or gray pixels (where r==g==b ) are skipped
                        if (clr.A != 0 && (clr.R != clr.G || clr.G != clr.B))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
