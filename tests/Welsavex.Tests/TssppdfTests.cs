/*
 * End-to-end tests of the tssppdf.aspx page and of the converter called directly, run against a
 * running TiffServer fixture. Each test builds its input files in a fresh folder, requests a
 * conversion with query parameters, and checks the returned PDF with iTextSharp, by its
 * content-stream text or, for annotations, by pixels that poppler renders. CenterStampServer is a
 * second server whose stamp file gains a centred stamp. FilesInUseTests calls the converter
 * in-process while other streams hold the inputs open.
 */
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using iTextSharp.text.pdf;
using Xunit;

namespace Welsavex.Tests
{
    /// <summary>
    /// Shares the running server with every other class in the "tiffserver" collection, so the
    /// tests here do not start their own.
    /// </summary>
    [Collection("tiffserver")]
    public class TssppdfTests
    {
        private readonly TiffServer server;

        public TssppdfTests(TiffServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Decodes the raw content stream of one page as ASCII, so that literal text operands such
        /// as "(Approved by Alice)" can be found with a plain substring search.
        /// </summary>
        private static string PageText(PdfReader pdf, int page)
        {
            return Encoding.ASCII.GetString(pdf.GetPageContent(page));
        }

        /// <summary>Page 2 of the PDF as a 72 dpi image, drawn by poppler.</summary>
        private static Bitmap Render(byte[] pdf, int page)
        {
            // Writes the PDF into its own folder and runs pdftoppm there, rendering just the
            // requested page to page.png at 72 dpi, so one pixel matches one PDF point.
            string dir = Suite.NewFolder();
            File.WriteAllBytes(Path.Combine(dir, "doc.pdf"), pdf);
            Process.Start(new ProcessStartInfo("pdftoppm", "-r 72 -png -singlefile -f " + page + " -l " + page + " doc.pdf page") { WorkingDirectory = dir, UseShellExecute = false }).WaitForExit();
            return new Bitmap(Path.Combine(dir, "page.png"));
        }

        [Fact]
        public void A_TIFF_becomes_a_stamped_PDF_sent_for_print_as_a_download()
        {
            // MakeTiff's default TIFF has three pages, each 288 points wide once converted, which
            // the page-count and width assertions below rely on.
            string tif = TiffServer.MakeTiff(TiffServer.NewFolder(), "doc.tif");
            Client client = new Client(server);
            PdfReader pdf = new PdfReader(client.Get("tssppdf.aspx?FN=" + tif + "&SN=APPROVED&SV=Alice&PS=1&SPDF=1"));
            Assert.Equal("application/pdf", client.ContentType);
            Assert.Contains("attachment", client.Headers["content-disposition"]);
            Assert.Equal(3, pdf.NumberOfPages);
            Assert.Equal(288f, pdf.GetPageSize(1).Width);
            for (int page = 1; page <= 3; page++)
            {
                Assert.Contains("(Welsavex Evaluation)", PageText(pdf, page));
                Assert.Contains("(Approved by Alice)", PageText(pdf, page));
            }
            // The print request is checked as JavaScript in the catalog's OpenAction stream,
            // resolved through the indirect reference under its JS key.
            PdfDictionary action = pdf.Catalog.GetAsDict(PdfName.Openaction);
            Assert.Contains("this.print", Encoding.ASCII.GetString(PdfReader.GetStreamBytes((PrStream)PdfReader.GetPdfObject(action.Get(PdfName.Js)))));
        }

        [Fact]
        public void Annotations_are_drawn_on_their_page()
        {
            string dir = TiffServer.NewFolder();
            string tif = TiffServer.MakeTiff(dir, "doc.tif");
            File.WriteAllText(Path.Combine(dir, "doc_ann.xml"), "<ts_annot><annot_page page=\"2\"><pdf_params>0.1 0.3 0.6 0.1</pdf_params><jso>redact</jso></annot_page></ts_annot>");
            // Page 2 renders at 288 by 360 pixels, so pixel (100, 300) sits about 35% across and
            // 83% down, inside the box.
            byte[] pdf = new Client(server).Get("tssppdf.aspx?FN=" + tif + "&AN=" + Path.Combine(dir, "doc_ann.xml"));
            // The box covers 10% to 60% of the width, 70% to 90% of the height of page 2 only.
            using (Bitmap page = Render(pdf, 2))
                Assert.True(page.GetPixel(100, 300).GetBrightness() < 0.2f);
            // The same pixel on page 1 must stay light, showing the annotation was drawn only on
            // the page its annot_page names.
            using (Bitmap page = Render(pdf, 1))
                Assert.True(page.GetPixel(100, 300).GetBrightness() > 0.5f);
        }

        [Fact]
        public void A_crop_gives_the_selection_of_the_page()
        {
            string tif = TiffServer.MakeTiff(TiffServer.NewFolder(), "doc.tif");
            // The crop parameters turn the three-page TIFF into a single page of 360 by 450
            // points.
            PdfReader pdf = new PdfReader(new Client(server).Get("tssppdf.aspx?FN=" + tif + "&PSX=10&PSY=10&PEX=100&PEY=100"));
            Assert.Equal(1, pdf.NumberOfPages);
            Assert.Equal(360f, pdf.GetPageSize(1).Width);
            Assert.Equal(450f, pdf.GetPageSize(1).Height);
        }

        [Fact]
        public void A_text_file_becomes_a_text_PDF()
        {
            string dir = TiffServer.NewFolder();
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "first line\nsecond line\n");
            PdfReader pdf = new PdfReader(new Client(server).Get("tssppdf.aspx?FN=" + Path.Combine(dir, "notes.txt")));
            Assert.Contains("(second line)", PageText(pdf, 1));
        }

        [Fact]
        public void A_missing_file_gives_the_conversion_error_and_one_outside_the_folder_is_refused()
        {
            Client client = new Client(server);
            // A missing input is reported in the returned text rather than as a failed request.
            Assert.Contains("Error in TIFF to PDF Conversion.", client.Text("tssppdf.aspx?FN=" + Path.Combine(TiffServer.NewFolder(), "none.tif")));
            // The PDF is made in a Suite folder, not a TiffServer one, and is refused with the
            // exact message below.
            string outside = Suite.MakePdf(Suite.NewFolder(), "kept.pdf", null, "one");
            Assert.Equal("PDF Conversion was aborted due to custum security settings.", client.Text("tssppdf.aspx?FN=" + outside + "&SPDF=1&AR=1"));
        }

        [Fact]
        public void A_multifile_virtual_document_joins_its_TIFFs_and_images()
        {
            string dir = TiffServer.NewFolder();
            string first = TiffServer.MakeTiff(dir, "a.tif");
            string second = TiffServer.MakeTiff(dir, "b.tif", 2);
            using (Bitmap image = new Bitmap(200, 100))
                image.Save(Path.Combine(dir, "c.png"), System.Drawing.Imaging.ImageFormat.Png);
            File.WriteAllText(Path.Combine(dir, "vdoc.xml"), "<ts_vdoc><ts_vdoc_type>multifile</ts_vdoc_type><ts_vdoc_path>" + first + "</ts_vdoc_path><ts_vdoc_path>" + second + "</ts_vdoc_path><ts_vdoc_path>" + Path.Combine(dir, "c.png") + "</ts_vdoc_path></ts_vdoc>");
            // Pages add up in path order: a.tif gives 3, b.tif gives 2 and c.png gives 1, for 6.
            PdfReader pdf = new PdfReader(new Client(server).Get("tssppdf.aspx?FN=" + Path.Combine(dir, "vdoc.xml") + "&VD=1"));
            Assert.Equal(6, pdf.NumberOfPages);
            // The PNG comes last, as a TIFF without a resolution: one point a pixel.
            Assert.Equal(200f, pdf.GetPageSize(6).Width);
        }
    }

    /// <summary>A TIFF server whose stamp file also holds a stamp centred on the page.</summary>
    public class CenterStampServer : TiffServer
    {
        /// <summary>
        /// The base constructor gets the config file's path, and the stamp definition is appended
        /// to stamps/stamps.txt in the same directory before the server uses it.
        /// </summary>
        public CenterStampServer() : base(config => File.AppendAllText(Path.Combine(Path.GetDirectoryName(config), "stamps", "stamps.txt"),
            "BEGINSTAMP\nafsName=DRAFT\nafsText=Draft\nafsFont=Helvetica\nafsFontSize=24\nafsVpos=CENTER\nafsHpos=CENTER\n" +
            "afsDiag=NONE\nafsStartPage=0\nafsEndPage=0\nafsPageIncrement=0\nENDSTAMP\n")) { }
    }

    public class CenterStampTests : IClassFixture<CenterStampServer>
    {
        private readonly CenterStampServer server;

        public CenterStampTests(CenterStampServer server)
        {
            this.server = server;
        }

        [Fact]
        public void A_centred_stamp_is_centred_on_the_page()
        {
            string tif = TiffServer.MakeTiff(TiffServer.NewFolder(), "doc.tif");
            PdfReader pdf = new PdfReader(new Client(server).Get("tssppdf.aspx?FN=" + tif + "&SN=DRAFT"));
            // The page is 288 x 360 points; the text starts left of the middle and sits about it.
            string content = Encoding.ASCII.GetString(pdf.GetPageContent(1));
            // Takes the content up to the first " Tm" found from 40 characters before "(Draft)"
            // and splits it, so the last two tokens are the matrix's x and y translation.
            string[] matrix = content.Substring(0, content.IndexOf(" Tm", content.IndexOf("(Draft)") - 40)).Split(' ', '\n');
            float x = float.Parse(matrix[matrix.Length - 2], System.Globalization.CultureInfo.InvariantCulture);
            float y = float.Parse(matrix[matrix.Length - 1], System.Globalization.CultureInfo.InvariantCulture);
            // The page centre is (144, 180); x stays left of 144 because the text starts there and
            // runs right, and y falls just below the middle.
            Assert.InRange(x, 100f, 140f);
            Assert.InRange(y, 155f, 180f);
        }
    }

    /// <summary>
    /// The server's checks of a document that another request is reading at the same time (Mono
    /// keeps share modes within the server's process, as Windows does).
    /// </summary>
    public class FilesInUseTests
    {
        [Fact]
        public void A_TIFF_and_a_picture_open_for_reading_are_still_taken()
        {
            string dir = Suite.NewFolder();
            string tif = TiffServer.MakeTiff(dir, "a.tif");
            string picture = Path.Combine(dir, "b.tif");
            using (Bitmap image = new Bitmap(200, 100))
                image.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            string pdf = Path.Combine(Suite.NewFolder(), "out.pdf");
            // Both inputs stay open for reading during the calls, checking that read-only streams
            // held elsewhere do not block the converter.
            using (new FileStream(tif, FileMode.Open, FileAccess.Read))
            using (new FileStream(picture, FileMode.Open, FileAccess.Read))
            {
                Assert.True(new ValteVel.ValteVel().isTIFFImage(tif));
                Assert.Equal(0, Welsavex.Tiffserver.Program.ConvertTiffToPDF(new[] { "-o", pdf, tif }, false, Suite.NewFolder(), true));
                // Converting the whole folder uses both files; the final count of 4 is a.tif's 3
                // pages plus the single PNG image saved under b.tif.
                Assert.Equal(0, Welsavex.Tiffserver.Program.ConvertTiffToPDF(new[] { "-o", pdf, dir }, false, Suite.NewFolder(), false));
            }
            Assert.Equal(4, new PdfReader(pdf).NumberOfPages);
        }
    }
}
