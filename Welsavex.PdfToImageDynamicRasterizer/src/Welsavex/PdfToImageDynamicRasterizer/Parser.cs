using System.Collections.Generic;
using System.IO;
using iTextSharp.text.pdf;

namespace Welsavex.PdfToImageDynamicRasterizer
{
    /// <summary>
    /// Reads what the generator needs of a PDF page: the resolution and depth of its images, the
    /// text it shows, and a one-page copy of it without that text.
    /// </summary>
    public class Parser
    {
        public Parser(string source, PdfReader reader)
        {
            SourceFilePath = source;
            PdfReader = reader ?? new PdfReader(source);
        }

        public string SourceFilePath { get; private set; }

        public PdfReader PdfReader { get; private set; }

        public int PageCount
        {
            get { return PdfReader.NumberOfPages; }
        }

        /// <summary>Resolution of the page's sharpest image, 0 when it has none.</summary>
        public int PageDpi { get; private set; }

        public int BitsPerComponent { get; private set; }

        public bool RemoveExistingText { get; set; }

        /// <summary>
        /// Reads PageDpi and BitsPerComponent from the images the page draws. False for a page
        /// that the document does not have.
        /// </summary>
        public bool GetPageDetails(int page)
        {
            if (page < 1 || page > PageCount)
                return false;
            PageDpi = 0;
            BitsPerComponent = 8;
            float width = PdfFileHelper.GetRectangleDimension(PdfReader.GetPageSize(page), 0, 62);
            PdfDictionary resources = PdfReader.GetPageN(page).GetAsDict(PdfName.Resources);
            PdfDictionary xobjects = resources == null ? null : resources.GetAsDict(PdfName.Xobject);
            if (xobjects == null)
                return true;
            foreach (PdfName name in xobjects.Keys)
            {
                PdfDictionary image = PdfReader.GetPdfObject(xobjects.Get(name)) as PdfDictionary;
                if (image == null || !PdfName.Image.Equals(image.GetAsName(PdfName.Subtype)))
                    continue;
                int dpi = (int)(PdfFileHelper.GetDictionaryNumber(image, PdfName.Width, 'a', 0).IntValue * 72 / width);
                if (dpi > PageDpi)
                {
                    PageDpi = dpi;
                    PdfNumber bits = image.GetAsNumber(PdfName.Bitspercomponent);
                    // An image mask has no depth of its own: it is one bit.
                    BitsPerComponent = bits == null ? 1 : bits.IntValue;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes outPdf, a one-page PDF of page with every text object (BT ... ET) left out.
        /// </summary>
        public bool StripPdfText(string outPdf, int page, int startPage)
        {
            if (page < 1 || page > PageCount)
                return false;
            PdfReader reader = new PdfReader(PdfReader);
            reader.SelectPages(page.ToString());
            MemoryStream content = new MemoryStream();
            bool inText = false;
            foreach (List<PdfObject> operation in ReadOperations(reader, 1))
            {
                string op = operation[operation.Count - 1].ToString();
                if (op == "BT")
                    inText = true;
                if (!inText)
                {
                    foreach (PdfObject operand in operation)
                    {
                        operand.ToPdf(null, content);
                        content.WriteByte((byte)' ');
                    }
                    content.WriteByte((byte)'\n');
                }
                if (op == "ET")
                    inText = false;
            }
            reader.SetPageContent(1, content.ToArray());
            using (FileStream output = new FileStream(outPdf, FileMode.Create))
            {
                new PdfStamper(reader, output).Close();
            }
            return true;
        }

        public bool PageContainsVisibleText(int page)
        {
            return FindText(page, false);
        }

        /// <summary>Text drawn in render mode 3 (neither filled nor stroked), as OCR layers are.</summary>
        public bool PageContainsHiddenText(int page)
        {
            return FindText(page, true);
        }

        private bool FindText(int page, bool hidden)
        {
            Stack<int> saved = new Stack<int>();
            int mode = 0;
            foreach (List<PdfObject> operation in ReadOperations(PdfReader, page))
            {
                switch (operation[operation.Count - 1].ToString())
                {
                    case "q":
                        saved.Push(mode);
                        break;
                    case "Q":
                        if (saved.Count > 0)
                            mode = saved.Pop();
                        break;
                    case "Tr":
                        mode = ((PdfNumber)operation[0]).IntValue;
                        break;
                    case "Tj":
                    case "TJ":
                    case "'":
                    case "\"":
                        if ((mode == 3) == hidden)
                            return true;
                        break;
                }
            }
            return false;
        }

        /// <summary>The page's content as operations: the operands, then the operator.</summary>
        private static IEnumerable<List<PdfObject>> ReadOperations(PdfReader reader, int page)
        {
            PdfContentParser parser = new PdfContentParser(new PrTokeniser(reader.GetPageContent(page)));
            List<PdfObject> operation = new List<PdfObject>();
            while (parser.Parse(operation).Count > 0)
            {
                yield return operation;
                operation = new List<PdfObject>();
            }
        }
    }
}
