using System.IO;
using System.Text;
using Xunit;

namespace Welsavex.Tests
{
    public class Pdf2TxtTests
    {
        private const string Notice = "Text extracted with the test version of pdf2txt.";

        /// <summary>The trial notice overwrites the start of the UTF-16 text; the rest is read past it.</summary>
        private static string ReadText(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            Assert.Equal(Notice, Encoding.ASCII.GetString(bytes, 0, Notice.Length));
            // Notice is 48 ASCII bytes, an even count, so the UTF-16 text after it stays aligned;
            // those bytes replace the first 24 characters of the text.
            return Encoding.Unicode.GetString(bytes, 48, bytes.Length - 48);
        }

        private static string[] Pages(int count)
        {
            string[] pages = new string[count];
            for (int i = 0; i < count; i++)
                pages[i] = "This is the opening line of the page, written long enough to pass the notice. Page " + (i + 1) + " text.";
            return pages;
        }

        [Fact]
        public void Writes_the_text_with_the_trial_notice_under_the_prefix()
        {
            string dir = Suite.NewFolder();
            string pdf = Suite.MakePdf(dir, "two.pdf", null, Pages(2));
            // -p gives the output folder and -o a name prefix, so the file is out/run_two.txt.
            int code = Suite.Run("pdf2txt", "pdf2txt.exe", out string output, "-i=" + pdf, "-p=" + Path.Combine(dir, "out"), "-o=run");
            Assert.True(code == 0, output);
            string text = ReadText(Path.Combine(dir, "out", "run_two.txt"));
            Assert.Contains("Page 1 text.", text);
            Assert.Contains("Page 2 text.", text);
        }

        [Fact]
        public void Pages_are_picked_and_the_trial_caps_them_at_four()
        {
            string dir = Suite.NewFolder();
            string pdf = Suite.MakePdf(dir, "six.pdf", null, Pages(6));
            // With no range the trial stops after page 4 of 6.
            Assert.Equal(0, Suite.Run("pdf2txt", "pdf2txt.exe", out string output, "-i=" + pdf, "-p=" + dir));
            string text = ReadText(Path.Combine(dir, "six.txt"));
            Assert.Contains("Page 1 text.", text);
            Assert.Contains("Page 4 text.", text);
            Assert.DoesNotContain("Page 5 text.", text);

            // From 2 to 6 the cap of four still applies, so pages 2 to 5 come out.
            Assert.Equal(0, Suite.Run("pdf2txt", "pdf2txt.exe", out output, "-i=" + pdf, "-p=" + dir, "-f=2", "-t=6", "-o=picked"));
            text = ReadText(Path.Combine(dir, "picked_six.txt"));
            Assert.DoesNotContain("Page 1 text.", text);
            Assert.Contains("Page 5 text.", text);
            Assert.DoesNotContain("Page 6 text.", text);
        }

        [Fact]
        public void A_protected_PDF_opens_with_either_password()
        {
            string dir = Suite.NewFolder();
            string pdf = Suite.MakePdf(dir, "locked.pdf", "secret", Pages(1));
            // Without a password the run exits with 1.
            Assert.Equal(1, Suite.Run("pdf2txt", "pdf2txt.exe", out string output, "-i=" + pdf, "-p=" + dir));
            Assert.Contains("password", output);

            Assert.Equal(0, Suite.Run("pdf2txt", "pdf2txt.exe", out output, "-i=" + pdf, "-p=" + dir, "-uw=secret"));
            Assert.Contains("Page 1 text.", ReadText(Path.Combine(dir, "locked.txt")));
            // The owner password alone must open the file as well.
            Assert.Equal(0, Suite.Run("pdf2txt", "pdf2txt.exe", out output, "-i=" + pdf, "-p=" + dir, "-pw=secret-owner", "-o=owner"));
            Assert.Contains("Page 1 text.", ReadText(Path.Combine(dir, "owner_locked.txt")));
        }

        [Fact]
        public void A_missing_input_fails()
        {
            string dir = Suite.NewFolder();
            Assert.Equal(1, Suite.Run("pdf2txt", "pdf2txt.exe", out string output, "-i=" + Path.Combine(dir, "none.pdf"), "-p=" + dir));
            Assert.Contains("Couldn't open file", output);
        }
    }
}
