using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using BitMiracle.LibTiff.Classic;
using Xunit;

namespace Welsavex.Tests
{
    /// <summary>
    /// Starts the TIFF server with gdi/serve, as README does (the test build has already built
    /// the web root), and stops it after the tests. Web.config settings can be changed for one
    /// server: it then serves a copy of the web root.
    /// </summary>
    public class TiffServer : IDisposable
    {
        private static int nextPort = 18088;
        private readonly Process process;
        public readonly string Url;
        public readonly string Web;

        public TiffServer() : this(null) { }

        internal TiffServer(Action<string> changeWebConfig)
        {
            int port = nextPort++;
            Url = "http://127.0.0.1:" + port + "/";
            Web = Path.Combine(Suite.Root, "gdi", "web");
            if (changeWebConfig != null)
            {
                string copy = Suite.NewFolder();
                // The pages' own temp folder is left out: other tests write there meanwhile.
                foreach (string file in Directory.GetFiles(Web, "*", SearchOption.AllDirectories))
                {
                    if (file.StartsWith(Path.Combine(Web, "temp")))
                        continue;
                    string target = Path.Combine(copy, file.Substring(Web.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
                Web = copy;
                changeWebConfig(Path.Combine(Web, "web.config"));
            }
            ProcessStartInfo info = new ProcessStartInfo("setsid", "bash \"" + Path.Combine(Suite.Root, "gdi", "serve") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            info.EnvironmentVariables["TS_PORT"] = port.ToString();
            info.EnvironmentVariables["TS_NO_BUILD"] = "1";
            info.EnvironmentVariables["TS_WEB"] = Web;
            process = Process.Start(info);
            for (DateTime end = DateTime.Now.AddSeconds(120); ; System.Threading.Thread.Sleep(500))
            {
                try
                {
                    new Client(this).Get("setcookie.aspx");
                    break;
                }
                catch (WebException) when (DateTime.Now < end)
                {
                }
            }
        }

        public void Dispose()
        {
            Process.Start("kill", "-TERM -- -" + process.Id).WaitForExit();
            process.WaitForExit(10000);
        }

        /// <summary>A new folder inside the document folder of web.config (ts_doc_folder).</summary>
        public static string NewFolder()
        {
            string folder = System.Xml.Linq.XDocument.Load(Path.Combine(Suite.Root, "gdi", "web", "web.config")).Descendants("add")
                .First(setting => (string)setting.Attribute("key") == "ts_doc_folder").Attribute("value").Value;
            string dir = Path.Combine(folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A 3-page TIFF at 100 dpi: gray pages of 400 x 500 pixels, page n with n black boxes at its top.</summary>
        public static string MakeTiff(string dir, string name, int pages = 3, bool resolution = true)
        {
            string path = Path.Combine(dir, name);
            using (Tiff tiff = Tiff.Open(path, "w"))
            {
                for (int p = 0; p < pages; p++)
                {
                    tiff.SetField(TiffTag.IMAGEWIDTH, 400);
                    tiff.SetField(TiffTag.IMAGELENGTH, 500);
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
                    tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                    tiff.SetField(TiffTag.COMPRESSION, Compression.LZW);
                    tiff.SetField(TiffTag.ROWSPERSTRIP, 500);
                    if (resolution)
                    {
                        tiff.SetField(TiffTag.XRESOLUTION, 100.0);
                        tiff.SetField(TiffTag.YRESOLUTION, 100.0);
                        tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    }
                    tiff.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                    tiff.SetField(TiffTag.PAGENUMBER, p, pages);
                    byte[] row = new byte[400];
                    for (int y = 0; y < 500; y++)
                    {
                        for (int x = 0; x < 400; x++)
                            row[x] = (byte)(y >= 40 && y < 80 && x % 100 >= 20 && x % 100 < 80 && x / 100 <= p ? 0 : 220);
                        tiff.WriteScanline(row, y);
                    }
                    tiff.WriteDirectory();
                }
            }
            return path;
        }
    }

    /// <summary>A browser-like client of one server: it keeps its session cookie.</summary>
    public class Client
    {
        private readonly TiffServer server;
        public readonly CookieContainer Cookies = new CookieContainer();
        public string ContentType;
        public WebHeaderCollection Headers;

        public Client(TiffServer server)
        {
            this.server = server;
        }

        public byte[] Get(string path, string form = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(server.Url + path);
            request.CookieContainer = Cookies;
            request.Timeout = 180000;
            request.AllowAutoRedirect = false;
            if (form != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(form);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (MemoryStream data = new MemoryStream())
            {
                ContentType = response.ContentType;
                Headers = response.Headers;
                response.GetResponseStream().CopyTo(data);
                return data.ToArray();
            }
        }

        public string Text(string path, string form = null)
        {
            return Encoding.UTF8.GetString(Get(path, form));
        }

        /// <summary>Opens the viewer once, which loads the server settings into the session.</summary>
        public Client Started()
        {
            Get("tsview.aspx");
            return this;
        }
    }

    [CollectionDefinition("tiffserver")]
    public class TiffServerCollection : ICollectionFixture<TiffServer>
    {
    }
}
