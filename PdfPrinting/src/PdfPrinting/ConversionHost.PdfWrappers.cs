/*
 * Thin static wrappers, each forwarding one call to PDFBox, JempBox, iTextSharp or the .NET base
 * library and returning its result unchanged, each marked SecuritySafeCritical. The generic
 * parameter only fixes the receiver's type. The wrappers share no state. Of the calls here, only
 * the iTextSharp stamper ones need an order: draw on pages first, then close.
 */
using System.Security;

namespace PdfPrinting
{
   internal sealed partial class ConversionHost
   {
      [SecuritySafeCritical]
      internal static org.apache.pdfbox.cos.COSBase FontToCosBase<T0>(T0 font, char key, short salt) where T0 : org.apache.pdfbox.pdmodel.font.PDFont
      {
         return font.getCOSObject();
      }

      [SecuritySafeCritical]
      internal static org.apache.pdfbox.pdmodel.common.PDStream FontFileStream<T0>(T0 descriptor, int key, short salt) where T0 : org.apache.pdfbox.pdmodel.font.PDFontDescriptorDictionary
      {
         // FontFile2 is the descriptor entry that holds an embedded TrueType font program.
         return descriptor.getFontFile2();
      }

      [SecuritySafeCritical]
      internal static int ComputeCount(int key, int salt)
      {
         // Gives the pointer width in bytes: 4 in a 32-bit process, 8 in a 64-bit one.
         return System.IntPtr.Size;
      }

      [SecuritySafeCritical]
      internal static string GetProducer<T0>(T0 information, short key, int salt) where T0 : org.apache.pdfbox.pdmodel.PDDocumentInformation
      {
         return information.getProducer();
      }

      [SecuritySafeCritical]
      internal static org.apache.jempbox.xmp.XMPSchemaPDF AddPdfSchema<T0>(T0 metadata, short key, short salt) where T0 : org.apache.jempbox.xmp.XMPMetadata
      {
         return metadata.addPDFSchema();
      }

      [SecuritySafeCritical]
      internal static void ParseDocument<T0>(T0 parser, int key, int salt) where T0 : org.apache.pdfbox.pdfparser.PDFParser
      {
         parser.parse();
      }

      [SecuritySafeCritical]
      internal static org.apache.pdfbox.preflight.ValidationResult GetValidationResult<T0>(T0 exception, char key, short salt) where T0 : org.apache.pdfbox.preflight.exception.SyntaxValidationException
      {
         return exception.getResult();
      }

      [SecuritySafeCritical]
      internal static java.util.Map GetImages<T0>(T0 resources, int key, short salt) where T0 : org.apache.pdfbox.pdmodel.PDResources
      {
         return resources.getImages();
      }

      [SecuritySafeCritical]
      internal static org.apache.pdfbox.cos.COSStream GetCosStream<T0>(T0 xObject, int key, short salt) where T0 : org.apache.pdfbox.pdmodel.graphics.xobject.PDXObject
      {
         return xObject.getCOSStream();
      }

      [SecuritySafeCritical]
      internal static org.apache.pdfbox.cos.COSBase GetFilters<T0>(T0 stream, int key, int salt) where T0 : org.apache.pdfbox.cos.COSStream
      {
         return stream.getFilters();
      }

      [SecuritySafeCritical]
      internal static int ToInt(double value, short key, short salt)
      {
         // Convert.ToInt32 rounds to the nearest integer, with ties going to the even one, so 2.5
         // gives 2 and 3.5 gives 4. NaN or a value outside the int range throws OverflowException.
         return System.Convert.ToInt32(value);
      }

      [SecuritySafeCritical]
      internal static int GetArrayLength<T0>(T0 array, int dimension, char key, int salt)
      {
         // The cast goes through object so any T0 compiles. A non-array argument throws
         // InvalidCastException at run time, and a dimension outside zero to Rank minus one throws
         // IndexOutOfRangeException.
         return ((System.Array)(object)array).GetLength(dimension);
      }

      [SecuritySafeCritical]
      internal static iTextSharp.text.pdf.PdfContentByte GetOverContent<T0>(T0 stamper, int page, short key, char salt) where T0 : iTextSharp.text.pdf.PdfStamper
      {
         return stamper.GetOverContent(page);
      }

      [SecuritySafeCritical]
      internal static int GetPageCount<T0>(T0 reader, char key, int salt) where T0 : iTextSharp.text.pdf.PdfReader
      {
         // Pages in iTextSharp are numbered from 1, so valid page arguments for GetOverContent run
         // from 1 up to this count.
         return reader.NumberOfPages;
      }

      [SecuritySafeCritical]
      internal static void CloseStamper<T0>(T0 stamper, int key, int salt) where T0 : iTextSharp.text.pdf.PdfStamper
      {
         // Closing finishes writing the stamped output, so all drawing on over-content from this
         // stamper must happen first.
         stamper.Close();
      }

      [SecuritySafeCritical]
      internal static int GetErrorCode<T0>(T0 exception, short key, char salt) where T0 : global::System.Runtime.InteropServices.ExternalException
      {
         return exception.ErrorCode;
      }

      [SecuritySafeCritical]
      internal static void PrintMessage<T0>(T0 format, object[] args, short key, int salt) where T0 : class
      {
         // A format that is not a string throws InvalidCastException. A placeholder such as {2}
         // with only two args throws FormatException.
         System.Console.WriteLine((string)(object)format, args);
      }
   }
}
