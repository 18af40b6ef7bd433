/*
 * Keeps a font name and exposes a PDFBox PDFont stored in a font holder; the font bytes are
 * static, so every instance shares them.
 */
using System;
using org.apache.pdfbox.pdmodel.font;

/*Class for the management of fonts - field font and fontName*/
namespace topdf
{
    public class PDFAFontsEmbedded
    {
        private String fontName;
        internal static byte[] fontData;
        private PdfPrinting.ConversionHost.Helpers.Helpers2.FontHolder fontHolder;

        public String FontName
        {
            get {return this.fontName;}
            set { this.fontName = value; }
        }
        
        public PDFont fontDecriptor
        {
            // The "as" cast yields null when the holder's Font is not a PDFont.
            get {return this.fontHolder.Font as PDFont;}
            set { this.fontHolder.Font = value; }
        }
    }
}
