// Stand-in for PDFBox (org.apache.pdfbox) under IKVM: the document model members this suite calls,
// doing their work over iTextSharp. Changes are kept until save, which writes them with PdfStamper.
using System;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text.pdf;

namespace org.apache.pdfbox.pdmodel
{
    public partial class PDDocument
    {
        internal PdfReader Reader;
        internal readonly List<Action<PdfStamper>> Changes = new List<Action<PdfStamper>>();

        public static PDDocument load(string fileName)
        {
            return new PDDocument { Reader = new PdfReader(File.ReadAllBytes(fileName)) };
        }

        public PDDocumentCatalog getDocumentCatalog()
        {
            return new PDDocumentCatalog { Document = this };
        }

        public int getNumberOfPages()
        {
            return Reader.NumberOfPages;
        }

        public void save(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                PdfStamper stamper = new PdfStamper(Reader, stream);
                foreach (Action<PdfStamper> change in Changes)
                    change(stamper);
                stamper.Close();
            }
            Reader = new PdfReader(File.ReadAllBytes(fileName));
            Changes.Clear();
        }

        public void close()
        {
            if (Reader != null)
                Reader.Close();
        }
    }

    public partial class PDDocumentCatalog
    {
        internal PDDocument Document;

        public void setOpenAction(interactive.action.type.PDActionJavaScript action)
        {
            Document.Changes.Add(stamper => stamper.Writer.SetOpenAction(PdfAction.JavaScript(action.Script, stamper.Writer)));
        }

        public PDPageNode getPages()
        {
            return new PDPageNode { Document = Document };
        }
    }

    public class PDPageNode
    {
        internal PDDocument Document;

        public void getAllKids(java.util.List kids)
        {
            for (int i = 1; i <= Document.Reader.NumberOfPages; i++)
                kids.add(new PDPage { Document = Document, Number = i });
        }
    }

    public partial class PDPage
    {
        internal PDDocument Document;
        internal int Number;

        public common.PDRectangle getMediaBox()
        {
            return new common.PDRectangle { Box = Document.Reader.GetPageSize(Number) };
        }
    }
}

namespace org.apache.pdfbox.pdmodel.common
{
    public class PDRectangle
    {
        internal iTextSharp.text.Rectangle Box;

        public float getWidth() { return Box.Width; }
        public float getHeight() { return Box.Height; }
    }
}

namespace org.apache.pdfbox.pdmodel.interactive.action.type
{
    public class PDActionJavaScript
    {
        internal readonly string Script;

        public PDActionJavaScript(string script) { Script = script; }
    }
}

namespace org.apache.pdfbox.pdmodel.graphics.xobject
{
    public abstract partial class PDXObjectImage : PDXObject
    {
        internal byte[] Data;
    }

    public class PDPixelMap : PDXObjectImage
    {
        public PDPixelMap(PDDocument document, java.awt.image.BufferedImage image) { Data = image.Data; }
    }
}

namespace org.apache.pdfbox.pdmodel.edit
{
    public class PDPageContentStream
    {
        private readonly PDPage page;

        /// <summary>
        /// The append and compress arguments are ignored, so images always go over the page's
        /// existing content. In PDFBox, append set to false deletes the previous content.
        /// </summary>
        public PDPageContentStream(PDDocument document, PDPage page, bool append, bool compress) { this.page = page; }

        public void drawImage(graphics.xobject.PDXObjectImage image, float x, float y)
        {
            int number = page.Number;
            page.Document.Changes.Add(stamper =>
            {
                iTextSharp.text.Image picture = iTextSharp.text.Image.GetInstance(image.Data);
                picture.SetAbsolutePosition(x, y);
                stamper.GetOverContent(number).AddImage(picture);
            });
        }

        /// <summary>
        /// Empty here, whereas PDFBox's close finishes the content stream. drawImage has already
        /// queued its change for save.
        /// </summary>
        public void close() { }
    }
}

namespace org.apache.pdfbox.pdmodel.encryption
{
    public class DecryptionMaterial
    {
    }
}
