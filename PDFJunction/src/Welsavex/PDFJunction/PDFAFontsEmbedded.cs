/*
 * Pairs a font name with a PDFBox PDFont object; both properties are plain get/set wrappers over
 * private fields, with no validation.
 */
using System.Runtime.CompilerServices;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.font;
using org.apache.pdfbox.pdfparser;
using org.apache.pdfbox.util;
namespace Welsavex.PDFJunction
{
	public class PDFAFontsEmbedded
	{
		private string fontName;

		private PDFont font;

		public string FontName
		{
			get
			{
				return fontName;
			}
			set
			{
				fontName = value;
			}
		}

		public PDFont fontDecriptor
		{
			get
			{
				return font;
			}
			set
			{
				font = value;
			}
		}
	}
}
