using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using iTextSharp.text.pdf;
using Xunit;

namespace Welsavex.Tests
{
    [Collection("tiffserver")]
    public class TssppdfTests
    {
        private readonly TiffServer server;

        public TssppdfTests(TiffServer server)
        {
            this.server = server;
        }

        private static string PageText(PdfReader pdf, int page)
        {
            return Encoding.ASCII.GetString(pdf.GetPageContent(page));
        }

        /// <summary>Page 2 of the PDF as a 72 dpi image, drawn by poppler.</summary>
        private static Bitmap Render(byte[] pdf, int page)
        {
            string dir = Suite.NewFolder();
            File.WriteAllBytes(Path.Combine(dir, "doc.pdf"), pdf);
            Process.Start(new ProcessStartInfo("pdftoppm", "-r 72 -png -singlefile -f " + page + " -l " + page + " doc.pdf page") { WorkingDirectory = dir, UseShellExecute = false }).WaitForExit();
            return new Bitmap(Path.Combine(dir, "page.png"));
        }

        [Fact]
        public void A_TIFF_becomes_a_stamped_PDF_sent_for_print_as_a_download()
        {
            string tif = TiffServer.MakeTiff(Suite.NewFolder(), "doc.tif");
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
            PdfDictionary action = pdf.Catalog.GetAsDict(PdfName.Openaction);
            Assert.Contains("this.print", Encoding.ASCII.GetString(PdfReader.GetStreamBytes((PrStream)PdfReader.GetPdfObject(action.Get(PdfName.Js)))));
        }

        [Fact]
        public void Annotations_are_drawn_on_their_page()
        {
            string dir = Suite.NewFolder();
            string tif = TiffServer.MakeTiff(dir, "doc.tif");
            File.WriteAllText(Path.Combine(dir, "doc_ann.xml"), "<ts_annot><annot_page page=\"2\"><pdf_params>0.1 0.3 0.6 0.1</pdf_params><jso>redact</jso></annot_page></ts_annot>");
            byte[] pdf = new Client(server).Get("tssppdf.aspx?FN=" + tif + "&AN=" + Path.Combine(dir, "doc_ann.xml"));
            // The box covers 10% to 60% of the width, 70% to 90% of the height of page 2 only.
            using (Bitmap page = Render(pdf, 2))
                Assert.True(page.GetPixel(100, 300).GetBrightness() < 0.2f);
            using (Bitmap page = Render(pdf, 1))
                Assert.True(page.GetPixel(100, 300).GetBrightness() > 0.5f);
        }

        [Fact]
        public void A_crop_gives_the_selection_of_the_page()
        {
            string tif = TiffServer.MakeTiff(Suite.NewFolder(), "doc.tif");
            PdfReader pdf = new PdfReader(new Client(server).Get("tssppdf.aspx?FN=" + tif + "&PSX=10&PSY=10&PEX=100&PEY=100"));
            Assert.Equal(1, pdf.NumberOfPages);
            Assert.Equal(360f, pdf.GetPageSize(1).Width);
            Assert.Equal(450f, pdf.GetPageSize(1).Height);
        }

        [Fact]
        public void A_text_file_becomes_a_text_PDF()
        {
            string dir = Suite.NewFolder();
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "first line\nsecond line\n");
            PdfReader pdf = new PdfReader(new Client(server).Get("tssppdf.aspx?FN=" + Path.Combine(dir, "notes.txt")));
            Assert.Contains("(second line)", PageText(pdf, 1));
        }

        [Fact]
        public void A_missing_file_gives_the_conversion_error()
        {
            Assert.Contains("Error in TIFF to PDF Conversion.", new Client(server).Text("tssppdf.aspx?FN=/nowhere/none.tif"));
        }

        [Fact]
        public void A_multifile_virtual_document_joins_its_TIFFs_and_images()
        {
            string dir = Suite.NewFolder();
            string first = TiffServer.MakeTiff(dir, "a.tif");
            string second = TiffServer.MakeTiff(dir, "b.tif", 2);
            using (Bitmap image = new Bitmap(200, 100))
                image.Save(Path.Combine(dir, "c.png"), System.Drawing.Imaging.ImageFormat.Png);
            File.WriteAllText(Path.Combine(dir, "vdoc.xml"), "<ts_vdoc><ts_vdoc_type>multifile</ts_vdoc_type><ts_vdoc_path>" + first + "</ts_vdoc_path><ts_vdoc_path>" + second + "</ts_vdoc_path><ts_vdoc_path>" + Path.Combine(dir, "c.png") + "</ts_vdoc_path></ts_vdoc>");
            PdfReader pdf = new PdfReader(new Client(server).Get("tssppdf.aspx?FN=" + Path.Combine(dir, "vdoc.xml") + "&VD=1"));
            Assert.Equal(6, pdf.NumberOfPages);
            // The PNG comes last, as a TIFF without a resolution: one point a pixel.
            Assert.Equal(200f, pdf.GetPageSize(6).Width);
        }
    }
}
