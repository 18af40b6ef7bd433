using System.Collections.Generic;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.font;

namespace PdfaTools
{
    internal sealed partial class PdfaConverter
    {
        private readonly List<string> _embeddedFonts = new List<string>();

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
                java.util.Map fonts = ((PDPage)pages.get(i)).getResources().getFonts();
                if (fonts == null)
                    continue;
                java.util.Iterator keys = fonts.keySet().iterator();
                while (keys.hasNext())
                {
                    string name = ((PDFont)fonts.get(keys.next())).getBaseFont();
                    if (!_embeddedFonts.Contains(name))
                        _embeddedFonts.Add(name);
                }
            }
        }
    }
}
