using System.Drawing;
using System.IO;
using BitMiracle.LibTiff.Classic;
using Xunit;

namespace Welsavex.Tests
{
    [Collection("tiffserver")]
    public class TiffServerTests
    {
        private readonly TiffServer server;

        public TiffServerTests(TiffServer server)
        {
            this.server = server;
        }

        private static int DarkPixels(Bitmap image, int top, int bottom)
        {
            int count = 0;
            for (int y = top; y < bottom; y++)
                for (int x = 0; x < image.Width; x++)
                    if (image.GetPixel(x, y).GetBrightness() < 0.4f)
                        count++;
            return count;
        }

        [Fact]
        public void Viewer_serves_a_turned_stamped_page_its_count_and_its_size()
        {
            string tif = TiffServer.MakeTiff(TiffServer.NewFolder(), "doc.tif");
            Client client = new Client(server);
            byte[] png = client.Get("tsview.aspx?FN=" + tif + "&PN=2&WI=300&HI=400&RO=90");
            Assert.Equal("image/png", client.ContentType);
            using (Bitmap page = new Bitmap(new MemoryStream(png)))
            {
                Assert.Equal(375, page.Width);
                Assert.Equal(300, page.Height);
                // Page 2 has two boxes at its top, turned to the right edge; the top band is the
                // page's plain left edge, where only the evaluation stamp is drawn.
                Assert.True(DarkPixels(page, 0, 15) > 50);
                Assert.True(page.GetPixel(page.Width - 45, 40).GetBrightness() < 0.2f);
                Assert.True(page.GetPixel(page.Width - 45, 190).GetBrightness() > 0.5f);
            }
            Assert.Equal("afPageCount=3;isJPEGTIFF=0;", client.Text("tsview.aspx?FN=" + tif + "&PC=Y").Trim());
            string picture = Path.Combine(Path.GetDirectoryName(tif), "pic.png");
            using (Bitmap image = new Bitmap(20, 20))
                image.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            Assert.Equal("afPageCount=1;isJPEGTIFF=0;isPNG=1;", client.Text("tsview.aspx?FN=" + picture + "&PC=Y").Trim());
            Assert.Contains("<width>400</width> <dpi>100</dpi><page>1</page>", client.Text("tsview.aspx?FN=" + tif + "&PN=2&SS=Y"));
        }

        [Fact]
        public void Viewer_draws_PDF_pages_and_turns_them()
        {
            string pdf = Suite.MakePdf(TiffServer.NewFolder(), "two.pdf", null, "one", "two");
            Client client = new Client(server);
            Assert.StartsWith("afPageCount=2;", client.Text("tsview.aspx?FN=" + pdf + "&PC=Y").Trim());
            using (Bitmap page = new Bitmap(new MemoryStream(client.Get("tsview.aspx?FN=" + pdf + "&PN=2&WI=200&HI=300"))))
            {
                Assert.True(page.Width <= 200 && page.Width >= 198);
                Assert.True(page.Height <= 300 && page.Height > 250);
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, page.RawFormat);
            }
            using (Bitmap page = new Bitmap(new MemoryStream(client.Get("tsview.aspx?FN=" + pdf + "&PN=2&WI=200&HI=300&RO=90"))))
            {
                Assert.True(page.Width > 250 && page.Height >= 198);
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, page.RawFormat);
            }
            string outside = Suite.MakePdf(Suite.NewFolder(), "two.pdf", null, "one", "two");
            Assert.Equal("STEP 0<BR>The document is not in the document folder.", client.Text("tsview.aspx?FN=" + outside + "&PN=1"));
        }

        [Fact]
        public void Viewer_answers_a_missing_file_with_the_error_image()
        {
            Client client = new Client(server);
            byte[] gif = client.Get("tsview.aspx?FN=/nowhere/none.tif&PN=1");
            Assert.Equal("image/gif", client.ContentType);
            using (Bitmap image = new Bitmap(new MemoryStream(gif)))
                Assert.Equal(500, image.Width);
            client.Get("tsview.aspx?FN=" + TiffServer.MakeTiff(Suite.NewFolder(), "outside.tif") + "&PN=1");
            Assert.Equal("image/gif", client.ContentType);
        }

        [Fact]
        public void Annotations_are_saved_and_load_back_and_a_missing_file_is_empty()
        {
            string annotations = Path.Combine(TiffServer.NewFolder(), "doc_ann.xml");
            string xml = "<ts_annot><annot_page page=\"1\"><pdf_params>0.1 0.9 0.5 0.5</pdf_params><jso>redact</jso></annot_page></ts_annot>";
            Client client = new Client(server).Started();
            Assert.Contains("tsMessage(2001", client.Text("tsspan.aspx", "an_save=an_save&anfile=" + annotations + "&annots=" + System.Uri.EscapeDataString(xml)));
            Assert.Equal(xml, File.ReadAllText(annotations));
            Assert.Equal(xml, client.Text("tsspan.aspx?an_path=" + annotations));
            Assert.Contains("<ts_annot>\n</ts_annot>", client.Text("tsspan.aspx?an_path=" + annotations + ".none"));

            string outside = Path.Combine(Suite.NewFolder(), "doc_ann.xml");
            Assert.DoesNotContain("tsMessage(2001", client.Text("tsspan.aspx", "an_save=an_save&anfile=" + outside + "&annots=" + System.Uri.EscapeDataString(xml)));
            Assert.False(File.Exists(outside));
            File.WriteAllText(outside, xml);
            Assert.Contains("<ts_annot>\n</ts_annot>", client.Text("tsspan.aspx?an_path=" + outside));
            string unwritable = Path.Combine(Path.GetDirectoryName(annotations), "missing", "Say \"hi\"_ann.xml");
            string answer = client.Text("tsspan.aspx", "an_save=an_save&anfile=" + System.Uri.EscapeDataString(unwritable) + "&annots=" + System.Uri.EscapeDataString(xml));
            Assert.Contains("tsMessage(1014,\"" + unwritable.Replace("\"", "\\\"") + ". ", answer);
        }

        [Fact]
        public void Edit_answers_the_lock_check_and_audits_it()
        {
            string tif = TiffServer.MakeTiff(TiffServer.NewFolder(), "locked, v2.tif");
            Assert.Contains("parent.waslocked=false;", new Client(server).Started().Text("Edit.aspx?checklock=Y&filename=" + System.Uri.EscapeDataString(tif)));
            Assert.Contains(",EDIT,OK,\"" + tif + "\",", File.ReadAllText("/tmp/tiffserver/audit.log"));
        }

        [Fact]
        public void Edit_captures_a_zone_of_a_page()
        {
            string tif = TiffServer.MakeTiff(TiffServer.NewFolder(), "zone.tif");
            Assert.Contains("doCapZoneGrey", new Client(server).Started().Text("Edit.aspx?ZONE=Y&FN=" + tif + "&PS=2&ZSX=10&ZEX=60&ZSY=20&ZEY=70"));
            using (Tiff zone = Tiff.Open("/tmp/tiffserver/zone.tif", "r"))
            {
                Assert.Equal(200, zone.GetField(TiffTag.IMAGEWIDTH)[0].ToInt());
                Assert.Equal(250, zone.GetField(TiffTag.IMAGELENGTH)[0].ToInt());
            }
            string outside = TiffServer.MakeTiff(Suite.NewFolder(), "zone.tif");
            Assert.DoesNotContain("doCapZoneGrey", new Client(server).Started().Text("Edit.aspx?ZONE=Y&FN=" + outside + "&PS=2&ZSX=10&ZEX=60&ZSY=20&ZEY=70"));
        }

        [Fact]
        public void Setcookie_sets_the_named_cookie()
        {
            Client client = new Client(server);
            client.Get("setcookie.aspx?name=ts_option&value=42");
            Assert.Contains("ts_option=42", client.Headers["Set-Cookie"]);
            client.Get("setcookie.aspx?name=ASP.NET_SessionId&value=42");
            Assert.DoesNotContain("ASP.NET_SessionId=42", client.Headers["Set-Cookie"] + "");
        }
    }
}
