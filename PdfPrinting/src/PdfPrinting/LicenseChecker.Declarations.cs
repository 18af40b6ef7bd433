using System;
using System.IO;
using BCL.easyPDF7.Interop.EasyPDFConverter;
using BCL.easyPDF7.Interop.EasyPDFLoader;
using BCL.easyPDF7.Interop.EasyPDFPrinter;
using BCL.easyPDF7.Interop.EasyPDFProcessor;
using IsLicense50;
using Helpers = PdfPrinting.ConversionHost.Helpers;
using Helpers2 = PdfPrinting.ConversionHost.Helpers.Helpers2;

namespace PdfPrinting
{
    internal sealed partial class LicenseChecker
    {
        private enum MessageTypes
        {
            PROCESSING, INFORMATION, WARNING, ERROR, FATAL_ERROR, BANNER, CONVERSION_ERROR
        }

        /// <summary>The objects and IDs that messages carry.</summary>
        private static class MessageMetadata
        {
            internal const string MESSAGEOBJ_STATUS = "STATUS";
            internal const string EASYPDF_CONV = "EASYPDF_CONV";
            internal const string EASYPDF_ERROR = "EASYPDF_ERROR";
            internal const string TOPDF_CONVERSIONFAILED = "TOPDF_CONVERSIONFAILED";
            internal const string TOPDF_ERRORQUIT = "TOPDF_ERRORQUIT";
        }

        /// <summary>The easyPDF objects, created before Main uses them, as pdf2txt does.</summary>
        static LicenseChecker()
        {
            printer = new PrinterClass();
            converter = new PDFConverterClass();
            pdfProcessor = new PDFProcessorClass();
            loader = new LoaderClass();
        }

        /// <summary>
        /// The settings every print job shares: the PDF's fonts and images as the options and
        /// settings asked.
        /// </summary>
        private static void ApplyPrintJobSettings(PrintJob job)
        {
            PDFSetting pdf = job.PDFSetting;
            if (fontEmbeddingSet)
                pdf.FontEmbedding = fontEmbedding;
            pdf.FontSubstitution = fontSubstitution;
            pdf.ImageCompression = imageCompression;
            if (jpegQuality > 0)
                pdf.ImageJPEGQuality = jpegQuality;
            pdf.ImageDownsizing = ImageResolution > 0;
            if (ImageResolution > 0)
                pdf.ImageDownsizeResolution = ImageResolution;
        }

        /// <summary>Writes the document's text beside its PDF output, through the PDF processor.</summary>
        private static void ExtractDocumentText(FileInfo file)
        {
            pdfProcessor.ExtractText(file.FullName, Path.ChangeExtension(GetOutputFileName(file), ".txt"));
        }

        /// <summary>Prints the document through the printer's image job into a TIFF beside its PDF output.</summary>
        private static void ConvertDocumentToTiff(FileInfo file)
        {
            ImagePrintJob job = printer.ImagePrintJob;
            printer.LicenseKey = licenseKey;
            job.PrintOut(file.FullName, Path.ChangeExtension(GetOutputFileName(file), ".tif"));
        }

        /// <summary>An easyPDF enumeration value from its number.</summary>
        private static T CreateInstance<T>(int value)
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        /// <summary>Validates the key of the licence file beside the program as a client or server key.</summary>
        private bool CheckLicense()
        {
            return ValidateLicenseFile(2, 4);
        }

        /// <summary>Validates the key of the licence file beside the program as a deployment key.</summary>
        private bool CheckLicense2()
        {
            return ValidateLicenseFile(9, 10);
        }

        private bool ValidateLicenseFile(int firstProduct, int lastProduct)
        {
            FileInfo file = new FileInfo(TempDirectory + Helpers.DecodeString(null, 152708037, 5));
            string key = string.Empty;
            if (file.Exists)
            {
                using (StreamReader reader = file.OpenText())
                    key = reader.ReadLine() ?? string.Empty;
            }
            IIsLicenseMgr manager = new IsLicenseMgr();
            for (int product = firstProduct; product <= lastProduct; product++)
            {
                manager.DefineProduct(product, Helpers.DecodeStringFromAlt(7, '5', 538203613), 3, 3, Helpers2.DecodeString(250979565, 'K', null, 6), Helpers.DecodeStringFromAlt(3, 's', 538203581));
                manager.ValidateLicense(key);
                int status = manager.GetStatus();
                if (HasFlag(status, 8) || HasFlag(status, 16) || HasFlag(status, 32) || HasFlag(status, 256) || HasFlag(status, 128))
                    continue;
                if (HasFlag(status, 2) || (HasFlag(status, 4) && !HasFlag(status, 64)))
                    return true;
            }
            return false;
        }

        private bool HasFlag(int status, int flag)
        {
            return (status & flag) == status || (status & flag) == flag;
        }
    }

    /// <summary>Texts of the print job messages.</summary>
    internal static class Resources
    {
        internal const string PdfXPrintJob = "PDF/X print job";
        internal const string OpenColonOpen = ": ";
        internal const string AwaitPrintJobComplete = "Awaiting the print job";
        internal const string PDFGenerationProcessWillBeRunAndDestroyedOnceItHasCompleted = "The PDF generation process will be run and destroyed once it has completed.";
        internal const string NotAValidLicenseKey = "Not a valid license key.";
    }

    /// <summary>A file replaced by a fresh copy of itself.</summary>
    internal static class ExternalTool
    {
        internal static void ReplaceFileCopy(string path)
        {
            string copy = path + ".copy";
            File.Copy(path, copy, true);
            File.Delete(path);
            File.Move(copy, path);
        }
    }
}
