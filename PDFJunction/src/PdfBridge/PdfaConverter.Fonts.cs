using System.Collections.Generic;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.font;
using Welsavex.PDFJunction;

namespace PdfBridge
{
    internal sealed partial class PdfaConverter
    {
        private readonly List<PDFAFontsEmbedded> embeddedFonts = new List<PDFAFontsEmbedded>();

        /// <summary>
        /// When fonts must be embedded, records each font the pages use once, by name, as the
        /// fonts that go into the PDF/A file.
        /// </summary>
        private void EmbedFonts(java.util.List pages, bool embed)
        {
            if (!embed)
                return;
            for (int i = 0; i < pages.size(); i++)
            {
                java.util.Map fonts = ((PDPage)pages.get(i)).findResources().getFonts();
                if (fonts == null)
                    continue;
                java.util.Iterator keys = fonts.keySet().iterator();
                while (keys.hasNext())
                {
                    PDFont font = (PDFont)fonts.get(keys.next());
                    FontNameMatcher matcher = new FontNameMatcher { TargetFontName = font.getBaseFont() };
                    if (!embeddedFonts.Exists(matcher.MatchesFontName))
                        embeddedFonts.Add(new PDFAFontsEmbedded { FontName = font.getBaseFont(), fontDecriptor = font });
                }
            }
        }
    }
}
