/*
 * Builds small PDFs with iTextSharp and checks the Generator class. It checks that Generator tells
 * pages with visible text from pages whose text is invisible, and that it renders one page to TIFF
 * with or without its text at the expected resolution. It also checks that its static
 * ConvertToTiff applies the asked compression and resolution. The TIFFs are read back with
 * LibTiff.Net for their tags and with System.Drawing to count dark pixels.
 */
using System.IO;
using BitMiracle.LibTiff.Classic;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Welsavex.PdfToImageDynamicRasterizer;
using Xunit;

namespace Welsavex.Tests
{
    public class GeneratorTests
    {
        /// <summary>Page 1 shows its text, page 2 holds it in render mode 3 as an OCR layer, page 3 is blank.</summary>
        private static string MakeTextLayers(string dir)
        {
            string path = Path.Combine(dir, "layers.pdf");
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                Document document = new Document(PageSize.Letter);
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                document.Open();
                BaseFont font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.WINANSI, false);
                // mode doubles as the page index and the text choice: 0 draws filled text, 1 draws
                // text in invisible mode 3, and 2 draws none.
                for (int mode = 0; mode < 3; mode++)
                {
                    if (mode > 0)
                        document.NewPage();
                    PdfContentByte content = writer.DirectContent;
                    // Every page gets the same 20-point filled square at (10, 10). That gives a
                    // render without text dark pixels of its own and keeps page 3 from being
                    // empty.
                    content.Rectangle(10, 10, 20, 20);
                    content.Fill();
                    if (mode == 2)
                        continue;
                    content.BeginText();
                    content.SetFontAndSize(font, 20);
                    content.SetTextRenderingMode(mode == 0 ? PdfContentByte.TEXT_RENDER_MODE_FILL : PdfContentByte.TEXT_RENDER_MODE_INVISIBLE);
                    // Starts the text 72 points from the left and 700 up, near the top of the
                    // 792-point Letter page.
                    content.SetTextMatrix(72, 700);
                    content.ShowText("layer text");
                    content.EndText();
                }
                document.Close();
            }
            return path;
        }

        [Fact]
        public void Tells_visible_from_hidden_text()
        {
            string pdf = MakeTextLayers(Suite.NewFolder());
            using (Generator generator = new Generator(pdf, 1, 3, 150, 300, true, new PdfReader(pdf)))
            {
                Assert.Equal(3, generator.PageCount);
                Assert.True(generator.ContainsVisibleText(1));
                Assert.False(generator.ContainsHiddenText(1));
                Assert.False(generator.ContainsVisibleText(2));
                Assert.True(generator.ContainsHiddenText(2));
                Assert.False(generator.ContainsVisibleText(3));
                Assert.False(generator.ContainsHiddenText(3));
            }
        }

        [Fact]
        public void Renders_a_page_with_or_without_its_text_at_the_clamped_resolution()
        {
            string dir = Suite.NewFolder();
            string pdf = MakeTextLayers(dir);
            int[] dark = new int[2];
            foreach (bool includeText in new[] { true, false })
            {
                Generator generator = new Generator(pdf, 1, 3, 150, 200, includeText, new PdfReader(pdf));
                generator.TempFolder = dir;
                string output = Path.Combine(dir, "page" + includeText + ".tif");
                // The output path is a file in dir, so the check at the end looks there for
                // leftovers.
                Assert.True(generator.CreatePageImage(1, output));
                using (Tiff tiff = Tiff.Open(output, "r"))
                {
                    // The width follows from Letter's 612 points: 612 / 72 × 150 = 1275 pixels.
                    Assert.Equal(150f, tiff.GetField(TiffTag.XRESOLUTION)[0].ToFloat());
                    Assert.Equal(1275, tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt());
                }
                // Stepping by two samples a quarter of the pixels, enough to compare the two
                // renders.
                using (System.Drawing.Bitmap page = new System.Drawing.Bitmap(output))
                    for (int y = 0; y < page.Height; y += 2)
                        for (int x = 0; x < page.Width; x += 2)
                            if (page.GetPixel(x, y).GetBrightness() < 0.5f)
                                dark[includeText ? 0 : 1]++;
            }
            // Without its text the page keeps only the filled square.
            Assert.True(dark[1] > 0 && dark[1] < dark[0], dark[0] + " " + dark[1]);
            // With TempFolder set to dir, no page file named 1.tif may be left behind there.
            Assert.False(File.Exists(Path.Combine(dir, "1.tif")));
        }

        [Fact]
        public void Static_conversion_maps_compression_and_resolution()
        {
            string pdf = Suite.MakePdf(Suite.NewFolder(), "two.pdf", null, "one", "two");
            // At 72 dpi one pixel covers one point, so a 612-point-wide page gives the 612-pixel
            // width below.
            string tif = Generator.ConvertToTiff(pdf, "", "CompressionLZW", 72);
            using (Tiff tiff = Tiff.Open(tif, "r"))
            {
                Assert.Equal(2, tiff.NumberOfDirectories());
                Assert.Equal(Compression.LZW, (Compression)tiff.GetField(TiffTag.COMPRESSION)[0].ToInt());
                Assert.Equal(612, tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt());
            }
            // A file that does not exist gives an empty string instead of an exception.
            Assert.Equal(string.Empty, Generator.ConvertToTiff(pdf + ".none", "", "CompressionLZW", 72));
        }
    }
}
