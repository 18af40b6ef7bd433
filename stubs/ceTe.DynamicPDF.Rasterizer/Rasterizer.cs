// Stand-in for ceTe DynamicPDF Rasterizer, a commercial PDF rasterizer that no package registry
// serves. It holds only the members this suite calls. Documents are opened with iTextSharp (password
// check, page count, page size); pages are rendered by poppler-utils' pdftoppm, and TIFF pages are
// compressed and joined by libtiff-tools' tiffcp.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using iTextSharp.text.pdf;

namespace ceTe.DynamicPDF.Rasterizer
{
    public class PdfRasterizerException : Exception
    {
        public PdfRasterizerException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class InvalidPasswordException : PdfRasterizerException
    {
        public InvalidPasswordException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class DocumentLoadException : PdfRasterizerException
    {
        public DocumentLoadException(string message, Exception inner = null) : base(message, inner) { }
    }

    public enum UnitType { Pixels }
    public enum TiffColorFormat { Rgb }
    public enum TiffMonochromeCompressionType { CcittGroup4 }
    public enum DitheringAlgorithm { None }
    public enum PngColorFormat { Rgb }
    public enum BmpColorFormat { Rgb }
    public enum BitmapColorFormat { Bgr }

    public class TiffMonochromeColorFormat
    {
        public TiffMonochromeColorFormat(TiffMonochromeCompressionType compression) { }
        /// <summary>
        /// All three arguments are ignored. A TIFF format built from this only gets pdftoppm's
        /// -mono switch and G4 compression, while DynamicPDF applies the given dithering and
        /// threshold.
        /// </summary>
        public TiffMonochromeColorFormat(TiffMonochromeCompressionType compression, DitheringAlgorithm dithering, int threshold) { }
    }

    /// <summary>An output format: pdftoppm's output switches and tiffcp's compression.</summary>
    public abstract class ImageFormat
    {
        internal string RenderArgs = "-png";
        internal string Compression;

        public static TiffImageFormat TiffWithLzw
        {
            get { return new TiffImageFormat(TiffColorFormat.Rgb) { Compression = "lzw" }; }
        }

        public static TiffImageFormat TiffWithCcitGroup4
        {
            get { return new TiffImageFormat(new TiffMonochromeColorFormat(TiffMonochromeCompressionType.CcittGroup4)); }
        }
    }

    public class TiffImageFormat : ImageFormat
    {
        public TiffImageFormat(TiffColorFormat color)
        {
            RenderArgs = "-tiff";
            Compression = "none";
        }

        public TiffImageFormat(TiffMonochromeColorFormat color)
        {
            RenderArgs = "-tiff -mono";
            Compression = "g4";
        }
    }

    public class PngImageFormat : ImageFormat
    {
        public PngImageFormat(PngColorFormat color) { }
    }

    public class BmpImageFormat : ImageFormat
    {
        /// <summary>
        /// The color format is ignored and the inherited -png switch stays, so Draw with this
        /// format writes PNG bytes, whereas DynamicPDF's BmpImageFormat writes bitmap files.
        /// </summary>
        public BmpImageFormat(BmpColorFormat color) { }
    }

    /// <summary>An output size: pdftoppm's resolution or scaling switches for one page.</summary>
    public abstract class ImageSize
    {
        public static ImageSize Dpi72 { get { return new DpiImageSize(72, 72); } }
        public static ImageSize Dpi96 { get { return new DpiImageSize(96, 96); } }
        public static ImageSize Dpi150 { get { return new DpiImageSize(150, 150); } }
        public static ImageSize Dpi300 { get { return new DpiImageSize(300, 300); } }
        public static ImageSize Dpi600 { get { return new DpiImageSize(600, 600); } }

        internal abstract string Args(PdfPage page);
    }

    public class DpiImageSize : ImageSize
    {
        private readonly float dpiX, dpiY;

        public DpiImageSize(float dpiX, float dpiY)
        {
            this.dpiX = dpiX;
            this.dpiY = dpiY;
        }

        internal override string Args(PdfPage page)
        {
            return "-rx " + dpiX + " -ry " + dpiY;
        }
    }

    /// <summary>A size in pixels, or the page's own size at the given resolution.</summary>
    public class FixedImageSize : DpiImageSize
    {
        private readonly float width, height;

        public FixedImageSize(float width, float height) : base(0, 0)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Width, height and unit are dropped. The width field stays 0, so Args falls back to the
        /// resolution switches and the page keeps its own size, unlike DynamicPDF, where this size
        /// fixes the output dimensions.
        /// </summary>
        public FixedImageSize(float width, float height, float dpiX, float dpiY, UnitType unit) : base(dpiX, dpiY) { }

        internal override string Args(PdfPage page)
        {
            return width > 0 ? "-scale-to-x " + (int)width + " -scale-to-y " + (int)height : base.Args(page);
        }
    }

    /// <summary>The largest size that keeps the page's proportions within width and height.</summary>
    public class MaxImageSize : ImageSize
    {
        private readonly float width, height;

        public MaxImageSize(float width, float height)
        {
            this.width = width;
            this.height = height;
        }

        internal override string Args(PdfPage page)
        {
            float scale = Math.Min(width / page.Width, height / page.Height);
            return "-scale-to-x " + Math.Max(1, (int)(page.Width * scale)) + " -scale-to-y " + Math.Max(1, (int)(page.Height * scale));
        }
    }

    public class PdfPage
    {
        internal InputPdf Source;
        internal int Number;

        public float Width { get; internal set; }
        public float Height { get; internal set; }

        /// <summary>Renders the page and returns the image file's bytes.</summary>
        public byte[] Draw(ImageFormat format, ImageSize size)
        {
            string file = Path.GetTempFileName();
            try
            {
                PdfRasterizer.RenderPages(new[] { this }, file, format, size);
                return File.ReadAllBytes(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The color format is ignored and the bitmap is always decoded from an RGB PNG render,
        /// whereas DynamicPDF draws in the format asked for.
        /// </summary>
        public Bitmap DrawToBitmap(BitmapColorFormat color, ImageSize size, bool unused)
        {
            using (MemoryStream stream = new MemoryStream(Draw(new PngImageFormat(PngColorFormat.Rgb), size)))
            {
                return new Bitmap(Image.FromStream(stream));
            }
        }
    }

    public class PdfPageList : List<PdfPage>
    {
    }

    public class InputPdf : IDisposable
    {
        internal readonly string FilePath;
        internal readonly string Password;

        public InputPdf(string filePath) : this(filePath, null) { }

        public InputPdf(string filePath, string password)
        {
            FilePath = filePath;
            Password = string.IsNullOrEmpty(password) ? null : password;
            Pages = new PdfPageList();
            PdfReader reader = null;
            try
            {
                reader = Password == null ? new PdfReader(filePath) : new PdfReader(filePath, Encoding.UTF8.GetBytes(Password));
                for (int i = 1; i <= reader.NumberOfPages; i++)
                {
                    iTextSharp.text.Rectangle box = reader.GetPageSizeWithRotation(i);
                    Pages.Add(new PdfPage { Source = this, Number = i, Width = box.Width, Height = box.Height });
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType().Name == "BadPasswordException")
                    throw new InvalidPasswordException("The password is not valid for " + filePath + ".", ex);
                throw new DocumentLoadException("The document " + filePath + " could not be loaded: " + ex.Message, ex);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        public PdfPageList Pages { get; private set; }

        public void Dispose() { }
    }

    public class PdfRasterizer : IDisposable
    {
        public PdfRasterizer(string filePath) : this(new InputPdf(filePath)) { }

        public PdfRasterizer(string filePath, int startPage, int pageCount) : this(new InputPdf(filePath), startPage, pageCount) { }

        public PdfRasterizer(InputPdf input) : this(input, 1, input.Pages.Count) { }

        public PdfRasterizer(InputPdf input, int startPage, int pageCount)
        {
            Pages = new PdfPageList();
            AppendPdf(input, startPage, pageCount);
        }

        /// <summary>The pages to draw, in order: each appended document adds its own.</summary>
        public PdfPageList Pages { get; private set; }

        public static bool AddLicense(string licenseKey)
        {
            return false;
        }

        public void AppendPdf(string filePath)
        {
            AppendPdf(new InputPdf(filePath));
        }

        public void AppendPdf(string filePath, int startPage, int pageCount)
        {
            AppendPdf(new InputPdf(filePath), startPage, pageCount);
        }

        public void AppendPdf(InputPdf input)
        {
            AppendPdf(input, 1, input.Pages.Count);
        }

        public void AppendPdf(InputPdf input, int startPage, int pageCount)
        {
            Pages.AddRange(input.Pages.Skip(Math.Max(1, startPage) - 1).Take(pageCount));
        }

        /// <summary>Draws the first page into one image file.</summary>
        public void Draw(string filePath, ImageFormat format, ImageSize size)
        {
            RenderPages(Pages.Take(1), filePath, format, size);
        }

        public void DrawToMultiPageTiff(string filePath, TiffImageFormat format, ImageSize size)
        {
            RenderPages(Pages, filePath, format, size);
        }

        public void Dispose() { }

        internal static void RenderPages(IEnumerable<PdfPage> pages, string filePath, ImageFormat format, ImageSize size)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try
            {
                StringBuilder files = new StringBuilder();
                int n = 0;
                foreach (PdfPage page in pages)
                {
                    string prefix = Path.Combine(folder, (n++).ToString());
                    string password = page.Source.Password == null ? "" : " -opw " + Quote(page.Source.Password) + " -upw " + Quote(page.Source.Password);
                    Run("pdftoppm", format.RenderArgs + " -singlefile -f " + page.Number + " -l " + page.Number + " " + size.Args(page) + password + " " + Quote(page.Source.FilePath) + " " + Quote(prefix));
                    files.Append(' ').Append(Quote(prefix + (format.Compression == null ? ".png" : ".tif")));
                }
                if (n == 0)
                    throw new PdfRasterizerException("There are no pages to draw.");
                if (format.Compression == null)
                    File.Copy(files.ToString().Trim().Trim('"'), filePath, true);
                else
                    Run("tiffcp", "-c " + format.Compression + files + " " + Quote(filePath));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static string Quote(string value)
        {
            return "\"" + value.Replace("\"", "\\\"") + "\"";
        }

        private static void Run(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(info))
            {
                string error = process.StandardError.ReadToEnd();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new PdfRasterizerException(program + " failed: " + error.Trim());
            }
        }
    }
}
