/*
 * Starts MariaDB from a shell script in its own process group, waits until its ts_images table
 * answers, and runs a TIFF server whose web.config is rewritten to use that database. Each test
 * inserts a generated three-page TIFF under a fresh key through Execute. It then checks over HTTP
 * that the viewer counts, scales and stamps pages, that PDF export works on repeated requests, and
 * that annotations round-trip through the ts_annotations table. Dispose stops the web server
 * before signalling the database's process group.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using iTextSharp.text.pdf;
using MySqlConnector;
using Xunit;

namespace Welsavex.Tests
{
    /// <summary>
    /// MariaDB started by gdi/database/mariadb on port 13306, and a TIFF server whose
    /// web.config selects the DB back end on it, with a pool of two connections: a page that
    /// keeps its connection soon leaves the next ones waiting in vain.
    /// </summary>
    public class DatabaseServer : IDisposable
    {
        public const string Connection = "Server=127.0.0.1;Port=13306;Database=tiffserver;User ID=tiffserver;Password=tiffserver";
        private readonly Process database;
        public readonly TiffServer Server;

        public DatabaseServer()
        {
            // setsid makes the script lead a new process group whose id is this process's id. That
            // lets Dispose signal the script and everything it started together.
            ProcessStartInfo info = new ProcessStartInfo("setsid", "bash \"" + Path.Combine(Suite.Root, "gdi", "database", "mariadb") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // Handed to the script as its port, matching the 13306 in Connection and in the config
            // edit.
            info.EnvironmentVariables["TS_DB_PORT"] = "13306";
            database = Process.Start(info);
            // Polls every 500 ms for up to 120 seconds. The sleep runs only after a failed
            // attempt, because a successful query breaks out first. The when filter swallows a
            // MySqlException only before the deadline; after it, the exception leaves the
            // constructor and the fixture fails.
            for (DateTime end = DateTime.Now.AddSeconds(120); ; System.Threading.Thread.Sleep(500))
            {
                try
                {
                    Execute("SELECT COUNT(*) FROM ts_images");
                    break;
                }
                catch (MySqlException) when (DateTime.Now < end)
                {
                }
            }
            // Both edits must match the shipped web.config text exactly, or it stays on the .NET
            // back end and port 3306. The added pool limit of two with a 5-second timeout turns a
            // leaked connection into failing requests.
            Server = new TiffServer(config => File.WriteAllText(config, File.ReadAllText(config)
                .Replace("<add key=\"ts_backend\" value=\".NET\" />", "<add key=\"ts_backend\" value=\"DB\" />")
                .Replace("Port=3306;", "Port=13306;Maximum Pool Size=2;Connection Timeout=5;")));
        }

        public object Execute(string sql, params object[] values)
        {
            using (MySqlConnection connection = new MySqlConnection(Connection))
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                // Values are bound by position: the first becomes @p0, the second @p1, as
                // StoreTiff's INSERT expects.
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                connection.Open();
                // Each call opens and closes its own connection. The result is the first column of
                // the first row, or null when no row comes back.
                return command.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            Server.Dispose();
            // The leading minus before the id makes kill send TERM to the whole process group
            // started through setsid.
            Process.Start("kill", "-TERM -- -" + database.Id).WaitForExit();
            // Waits at most ten seconds for the script itself to end.
            database.WaitForExit(10000);
        }
    }

    public class DatabaseTests : IClassFixture<DatabaseServer>
    {
        private readonly DatabaseServer db;

        public DatabaseTests(DatabaseServer db)
        {
            this.db = db;
        }

        private string StoreTiff()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test reads its own row.
            string key = Guid.NewGuid().ToString("N");
            db.Execute("INSERT INTO ts_images (doc_key, image) VALUES (@p0, @p1)", key, File.ReadAllBytes(TiffServer.MakeTiff(Suite.NewFolder(), "doc.tif")));
            return key;
        }

        [Fact]
        public void The_viewer_shows_a_stored_page_and_counts_its_pages()
        {
            string key = StoreTiff();
            Client client = new Client(db.Server);
            Assert.StartsWith("afPageCount=3;", client.Text("tsview.aspx?FN=" + key + "&PC=Y").Trim());
            using (Bitmap page = new Bitmap(new MemoryStream(client.Get("tsview.aspx?FN=" + key + "&PN=2&WI=200&HI=250"))))
                Assert.Equal(200, page.Width);
            Assert.Contains("<width>400</width> <dpi>100</dpi><page>1</page>", client.Text("tsview.aspx?FN=" + key + "&PN=2&SS=Y"));
            using (Bitmap page = new Bitmap(new MemoryStream(client.Get("tsview.aspx?FN=" + key + "&PN=1"))))
            using (Bitmap stamped = new Bitmap(new MemoryStream(client.Get("tsview.aspx?FN=" + key + "&PN=1&SN=APPROVED&SV=Alice"))))
            {
                // The "Approved by Alice" stamp is drawn over the top of the page.
                int stampedPixels = 0;
                // Only the top half is compared. More than 1000 changed pixels requires a real
                // stamp, not a few stray ones.
                for (int y = 0; y < page.Height / 2; y++)
                    for (int x = 0; x < page.Width; x++)
                        if (page.GetPixel(x, y) != stamped.GetPixel(x, y))
                            stampedPixels++;
                Assert.True(stampedPixels > 1000, stampedPixels + " pixels stamped");
            }
            // A key with no row still answers, with a GIF instead of an error page.
            client.Get("tsview.aspx?FN=missing-key&PN=1");
            Assert.Equal("image/gif", client.ContentType);
        }

        [Fact]
        public void A_stored_TIFF_becomes_a_PDF()
        {
            string key = StoreTiff();
            // Three exports are one more than the pool of two. If a request kept its connection,
            // the third would time out after 5 seconds.
            for (int i = 0; i < 3; i++)
                Assert.Equal(3, new PdfReader(new Client(db.Server).Get("tssppdf.aspx?FN=" + key)).NumberOfPages);
        }

        [Fact]
        public void Annotations_are_saved_in_the_table_and_load_back()
        {
            string key = StoreTiff();
            Client client = new Client(db.Server).Started();
            Assert.Contains("tsMessage(2001", client.Text("tsspan.aspx", "an_save=an_save&FN=" + key + "&annots=" + Uri.EscapeDataString("<ts_annot><a/></ts_annot>")));
            // Read straight from the table, so the check does not depend on the server's own
            // loading.
            Assert.Equal("<ts_annot><a/></ts_annot>", db.Execute("SELECT annotations FROM ts_annotations WHERE doc_key=@p0", key));
            Assert.Equal("<ts_annot><a/></ts_annot>", client.Text("tsspan.aspx?FN=" + key + "&an_url=x"));
            // An unknown key gives an empty ts_annot root rather than an error.
            Assert.Equal("<ts_annot></ts_annot>", client.Text("tsspan.aspx?FN=missing-key&an_url=x"));
        }
    }
}
