/*
 * Runs the TIFF server with web.config edited so that files go through the CUSTOM or the LIBTIFF
 * back end, then drives its pages over HTTP. CustomBackEndTests writes documents in the shifted
 * byte form and checks viewing, page counting, PDF export and annotation saving against that form,
 * and that an unshifted file still opens. EditTests checks that Edit.aspx splits a page list into
 * documents and that a redaction copies the original into an archive folder first. Both also check
 * that nothing happens to a document in a folder outside the document folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace Welsavex.Tests
{
    /// <summary>A TIFF server whose web.config selects one back end for files.</summary>
    public class CustomServer : TiffServer
    {
        /// <summary>
        /// Replace changes every occurrence of value="GDI" in web.config, not just one named key.
        /// </summary>
        public CustomServer() : base(config => File.WriteAllText(config, File.ReadAllText(config).Replace("value=\"GDI\"", "value=\"CUSTOM\""))) { }
    }

    public class LibTiffServer : TiffServer
    {
        public LibTiffServer() : base(config => File.WriteAllText(config, File.ReadAllText(config).Replace("value=\"GDI\"", "value=\"LIBTIFF\""))) { }
    }

    public class CustomBackEndTests : IClassFixture<CustomServer>
    {
        private readonly CustomServer server;

        public CustomBackEndTests(CustomServer server)
        {
            this.server = server;
        }

        [Fact]
        public void Serves_a_page_and_its_annotations_from_encoded_files_and_saves_them_back()
        {
            // The CUSTOM back end keeps each byte lowered by 0x35.
            string dir = TiffServer.NewFolder();
            string tif = Path.Combine(dir, "doc.tif");
            // The cast back to byte wraps below zero, so 0x49 becomes 0x14 and 0x10 becomes 0xDB.
            // The unshifted plain.tif stays beside it for the second count.
            File.WriteAllBytes(tif, File.ReadAllBytes(TiffServer.MakeTiff(dir, "plain.tif")).Select(b => (byte)(b - 0x35)).ToArray());
            Client client = new Client(server);
            // PN picks the second page. A decodable image exactly 200 pixels wide shows the
            // shifted file was read and scaled to WI.
            using (Bitmap page = new Bitmap(new MemoryStream(client.Get("tsview.aspx?FN=" + tif + "&PN=2&WI=200&HI=250"))))
                Assert.Equal(200, page.Width);
            Assert.Equal("afPageCount=3;isJPEGTIFF=0;", client.Text("tsview.aspx?FN=" + tif + "&PC=Y").Trim());
            // The same count for plain.tif, which was never shifted, shows that this back end also
            // reads an ordinary file.
            Assert.Equal("afPageCount=3;isJPEGTIFF=0;", client.Text("tsview.aspx?FN=" + Path.Combine(dir, "plain.tif") + "&PC=Y").Trim());

            string annotations = Path.Combine(dir, "doc_ann.xml");
            Assert.Contains("tsMessage(2001", client.Text("tsspan.aspx", "an_save=an_save&anfile=" + annotations + "&annots=" + Uri.EscapeDataString("<ts_annot><b/></ts_annot>")));
            // '<' is 0x3C, so a stored first byte of 0x07 shows the annotations were shifted on
            // disk rather than written as posted.
            Assert.Equal((byte)('<' - 0x35), File.ReadAllBytes(annotations)[0]);
            // Loading through an_path undoes the shift and gives back the posted XML unchanged.
            Assert.Equal("<ts_annot><b/></ts_annot>", client.Text("tsspan.aspx?an_path=" + annotations));
            // Accented letters check that text outside ASCII survives the shift and the reload.
            Assert.Contains("tsMessage(2001", client.Text("tsspan.aspx", "an_save=an_save&anfile=" + annotations + "&annots=" + Uri.EscapeDataString("<ts_annot>Révisé</ts_annot>")));
            Assert.Equal("<ts_annot>Révisé</ts_annot>", client.Text("tsspan.aspx?an_path=" + annotations));

            // A save that cannot be written is reported as the failure message alone.
            string answer = client.Text("tsspan.aspx", "an_save=an_save&anfile=" + Path.Combine(dir, "missing", "doc_ann.xml") + "&annots=" + Uri.EscapeDataString("<ts_annot/>"));
            // The folder "missing" is never created, so the annotation file cannot be written.
            Assert.Contains("tsMessage(1013", answer);
            Assert.DoesNotContain("Exception", answer);
        }

        [Fact]
        public void Makes_a_PDF_of_an_encoded_document_without_annotations()
        {
            string dir = TiffServer.NewFolder();
            string tif = Path.Combine(dir, "doc.tif");
            File.WriteAllBytes(tif, File.ReadAllBytes(TiffServer.MakeTiff(dir, "plain.tif")).Select(b => (byte)(b - 0x35)).ToArray());
            // The export reads the shifted file, so three pages show it was decoded. No annotation
            // file exists for it.
            Assert.Equal(3, new iTextSharp.text.pdf.PdfReader(new Client(server).Get("tssppdf.aspx?FN=" + tif)).NumberOfPages);
        }
    }

    public class EditTests : IClassFixture<LibTiffServer>
    {
        private readonly LibTiffServer server;

        public EditTests(LibTiffServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The pages list splits into documents at each X. Writing them back needs multi-page
        /// TIFF saving, which Mono's libgdiplus does not have, so the save stops there.
        /// </summary>
        [Fact]
        public void A_save_splits_the_pages_into_documents()
        {
            string dir = TiffServer.NewFolder();
            string tif = TiffServer.MakeTiff(dir, "R&D <draft>.tif");
            Client client = new Client(server).Started();
            // The filename is escaped so that &, the spaces and the angle brackets arrive inside
            // one parameter. The list 1:3:X:2 holds page 1, page 3, a split, then page 2.
            string answer = client.Text("Edit.aspx?filename=" + Uri.EscapeDataString(tif) + "&pages=1:3:X:2&rotations=1:0:0:0");
            // The echoed name is HTML-encoded, with & as &amp; and < > as &lt; &gt;.
            Assert.Contains("<BR>Filename=" + dir + "/R&amp;D &lt;draft&gt;.tif<BR>", answer);
            Assert.Contains("Document #0 has Pages : 1,3<BR>Document #1 has Pages : 2", answer);
            // The source document still reports its three pages.
            Assert.Contains("<BR>Pages=3<BR>", answer);
            // A document outside the document folder is not edited.
            answer = client.Text("Edit.aspx?filename=" + TiffServer.MakeTiff(Suite.NewFolder(), "doc.tif") + "&pages=1:3:X:2&rotations=1:0:0:0");
            Assert.DoesNotContain("Document #0", answer);
        }

        [Fact]
        public void A_redaction_archives_the_original_first()
        {
            string dir = TiffServer.NewFolder();
            string tif = TiffServer.MakeTiff(dir, "R&D.tif");
            byte[] original = File.ReadAllBytes(tif);
            // One redact annotation on page 1 gives the redaction something to apply.
            File.WriteAllText(Path.Combine(dir, "doc_ann.xml"), "<ts_annot><annot_page page=\"1\"><pdf_params>0.1 0.9 0.5 0.5</pdf_params><jso>redact</jso></annot_page></ts_annot>");
            string archive = Path.Combine(dir, "archive");
            Directory.CreateDirectory(archive);
            Client client = new Client(server).Started();
            // annots is left empty. The document, its annotation file and the archive folder
            // travel in red_tiff, red_ann and red_arch, and only red_tiff is escaped because of
            // its &.
            string answer = client.Text("tsspan.aspx", "an_save=REDACT&annots=&red_tiff=" + Uri.EscapeDataString(tif) + "&red_ann=" + Path.Combine(dir, "doc_ann.xml") + "&red_arch=" + archive);
            Assert.Contains("RED_TIFF=" + dir + "/R&amp;D.tif<BR>", answer);
            // Single fails unless the archive holds exactly one file, and that file must match the
            // TIFF's bytes from before the redaction.
            Assert.Equal(original, File.ReadAllBytes(Directory.GetFiles(archive).Single()));

            // A document outside the document folder is neither archived nor redacted.
            string outside = TiffServer.MakeTiff(Suite.NewFolder(), "doc.tif");
            client.Text("tsspan.aspx", "an_save=REDACT&annots=&red_tiff=" + outside + "&red_ann=" + Path.Combine(dir, "doc_ann.xml") + "&red_arch=" + archive);
            // Still one file, so the outside document added no copy.
            Assert.Single(Directory.GetFiles(archive));
        }
    }
}
