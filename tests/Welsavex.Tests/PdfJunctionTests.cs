using System.IO;
using System.Text;
using iTextSharp.text.pdf;
using Xunit;

namespace Welsavex.Tests
{
    public class PdfJunctionTests
    {
        private static string Pages(string pdf)
        {
            PdfReader reader = new PdfReader(pdf);
            StringBuilder pages = new StringBuilder();
            for (int page = 1; page <= reader.NumberOfPages; page++)
            {
                string content = Encoding.ASCII.GetString(reader.GetPageContent(page));
                int start = content.IndexOf("(p") + 1;
                pages.Append(content.Substring(start, content.IndexOf(')', start) - start)).Append(' ');
            }
            return pages.ToString().Trim();
        }

        [Fact]
        public void Splits_by_page_ranges()
        {
            string dir = Suite.NewFolder();
            Suite.MakePdf(Directory.CreateDirectory(Path.Combine(dir, "C:")).FullName, "five.pdf", null, "p1", "p2", "p3", "p4", "p5");
            // The source is given as a separate value, a path relative to the working folder
            // whose first part ends in a colon, as a drive letter does.
            string source = Path.Combine(Path.GetFileName(dir), "C:", "five.pdf");
            int code = Suite.Run("PDFJunction", "PDFJunction.exe", out string output, "-split", "-i", source, "-o=" + Path.Combine(dir, "parts"), "-r", "1-2,4");
            Assert.True(code == 0, output);
            Assert.Equal("p1 p2", Pages(Path.Combine(dir, "parts", "five_1.pdf")));
            Assert.Equal("p4", Pages(Path.Combine(dir, "parts", "five_2.pdf")));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(dir, "parts")).Length);
        }

        [Fact]
        public void Repeats_a_range_and_splits_into_single_pages()
        {
            string dir = Suite.NewFolder();
            string pdf = Suite.MakePdf(dir, "five.pdf", null, "p1", "p2", "p3", "p4", "p5");
            Assert.Equal(0, Suite.Run("PDFJunction", "PDFJunction.exe", out string output, "-split", "-i=" + pdf, "-o=" + Path.Combine(dir, "repeat"), "-r", "1-2,4", "-g", "3"));
            Assert.Equal("p4 p5", Pages(Path.Combine(dir, "repeat", "five_2.pdf")));
            Assert.Equal("p4", Pages(Path.Combine(dir, "repeat", "five_3.pdf")));
            Assert.Equal(3, Directory.GetFiles(Path.Combine(dir, "repeat")).Length);
            Assert.Equal(0, Suite.Run("PDFJunction", "PDFJunction.exe", out output, "-split", "-i=" + pdf, "-o=" + Path.Combine(dir, "single"), "-s"));
            Assert.Equal("p3", Pages(Path.Combine(dir, "single", "five_3.pdf")));
            Assert.Equal(5, Directory.GetFiles(Path.Combine(dir, "single")).Length);
        }

        [Fact]
        public void Merges_the_PDFs_of_a_folder()
        {
            string dir = Suite.NewFolder();
            string inputs = Path.Combine(dir, "in");
            Directory.CreateDirectory(inputs);
            Suite.MakePdf(inputs, "a.pdf", null, "p1", "p2");
            Suite.MakePdf(inputs, "b.pdf", null, "p3");
            int code = Suite.Run("PDFJunction", "PDFJunction.exe", out string output, "-merge", "-i=" + inputs, "-o=" + Path.Combine(dir, "all.pdf"));
            Assert.True(code == 0, output);
            Assert.Equal("p1 p2 p3", Pages(Path.Combine(dir, "all.pdf")));
        }

        [Fact]
        public void A_missing_input_fails()
        {
            string dir = Suite.NewFolder();
            Assert.Equal(1, Suite.Run("PDFJunction", "PDFJunction.exe", out string output, "-split", "-i=" + Path.Combine(dir, "none.pdf"), "-o=" + dir, "-s"));
            Assert.Contains("The source was not found", output);
        }
    }
}
