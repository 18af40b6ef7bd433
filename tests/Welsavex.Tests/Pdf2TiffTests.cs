using System.IO;
using BitMiracle.LibTiff.Classic;
using Xunit;

namespace Welsavex.Tests
{
    public class Pdf2TiffTests
    {
        /// <summary>
        /// Compression, bit depth and resolution come from the first directory only; the return
        /// value counts all pages.
        /// </summary>
        private static int Pages(string tif, out Compression compression, out int bits, out float dpi)
        {
            using (Tiff tiff = Tiff.Open(tif, "r"))
            {
                compression = (Compression)tiff.GetField(TiffTag.COMPRESSION)[0].ToInt();
                bits = tiff.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt();
                dpi = tiff.GetField(TiffTag.XRESOLUTION)[0].ToFloat();
                return tiff.NumberOfDirectories();
            }
        }

        [Fact]
        public void G4_writes_the_trial_page_and_every_page_at_the_asked_dpi()
        {
            string dir = Suite.NewFolder();
            string pdf = Suite.MakePdf(dir, "three.pdf", null, "one", "two", "three");
            int code = Suite.Run("pdf2tiff", "pdf2tiff.exe", out string output, "-inputfile=" + pdf, "-outputdir=" + dir, "-compression=G4", "-DPI=100");
            Assert.True(code == 0, output);
            // Four directories for three PDF pages: the trial page plus one per page.
            Assert.Equal(4, Pages(Path.Combine(dir, "three.tif"), out Compression compression, out int bits, out float dpi));
            Assert.Equal(Compression.CCITTFAX4, compression);
            // G4 is bilevel, so each sample is a single bit.
            Assert.Equal(1, bits);
            Assert.Equal(100f, dpi);
        }

        [Fact]
        public void LZW_with_a_page_range_and_a_file_name_pattern()
        {
            string dir = Suite.NewFolder();
            string pdf = Suite.MakePdf(dir, "three.pdf", null, "one", "two", "three");
            // %filename% becomes the input name without its extension, giving three_out.tif.
            int code = Suite.Run("pdf2tiff", "pdf2tiff.exe", out string output, "-inputfile=" + pdf, "-outputdir=" + dir, "-compression=LZW", "-frompage=2", "-topage=3", "-fileoutput=%filename%_out.tif");
            Assert.True(code == 0, output);
            // Pages 2 to 3 plus the trial page make three.
            Assert.Equal(3, Pages(Path.Combine(dir, "three_out.tif"), out Compression compression, out int bits, out float dpi));
            Assert.Equal(Compression.LZW, compression);
            // No -DPI was given, so this is the default resolution.
            Assert.Equal(200f, dpi);
            // A range of one page gives the trial page and that page.
            code = Suite.Run("pdf2tiff", "pdf2tiff.exe", out output, "-inputfile=" + pdf, "-outputdir=" + dir, "-frompage=2", "-topage=2", "-fileoutput=%filename%_one.tif");
            Assert.True(code == 0, output);
            Assert.Equal(2, Pages(Path.Combine(dir, "three_one.tif"), out compression, out bits, out dpi));
        }

        [Fact]
        public void A_protected_PDF_needs_its_password()
        {
            string dir = Suite.NewFolder();
            string pdf = Suite.MakePdf(dir, "locked.pdf", "secret", "one", "two");
            // Without the password the run exits with 1 and writes no TIFF.
            Assert.Equal(1, Suite.Run("pdf2tiff", "pdf2tiff.exe", out string output, "-inputfile=" + pdf, "-outputdir=" + dir));
            Assert.Contains("password", output);
            Assert.False(File.Exists(Path.Combine(dir, "locked.tif")));

            int code = Suite.Run("pdf2tiff", "pdf2tiff.exe", out output, "-inputfile=" + pdf, "-outputdir=" + dir, "-password=secret");
            Assert.True(code == 0, output);
            // Two pages plus the trial page.
            Assert.Equal(3, Pages(Path.Combine(dir, "locked.tif"), out _, out _, out _));
        }

        [Fact]
        public void A_missing_input_file_fails()
        {
            string dir = Suite.NewFolder();
            Assert.Equal(1, Suite.Run("pdf2tiff", "pdf2tiff.exe", out string output, "-inputfile=" + Path.Combine(dir, "none.pdf"), "-outputdir=" + dir));
            Assert.Contains("could not be loaded", output);
        }
    }
}
