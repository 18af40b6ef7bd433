// Stand-in for the easyPDF 7 COM libraries (printer driver and PDF processor), which are not served.
// The interfaces and enums are the interop declarations kept in PdfPrinting; this file adds the
// coclass interfaces they name and the classes the suite creates.
namespace BCL.easyPDF7.Interop.EasyPDFPrinter
{
    public interface PDFSetting : IPDFSetting { }
    public interface IESetting : IIESetting { }
    public interface IEExtendedSetting : IIEExtendedSetting { }
    public interface PrintJob : IPrintJob { }
    public interface ExcelPrintJob : IExcelPrintJob { }
    public interface GenericPrintJob : IGenericPrintJob { }
    public interface IEPrintJob : IIEPrintJob { }
    public interface IEExtendedPrintJob : IIEExtendedPrintJob { }
    public interface ImagePrintJob : IImagePrintJob { }
    public interface OpenOfficePrintJob : IOpenOfficePrintJob { }
    public interface OutlookPrintJob : IOutlookPrintJob { }
    public interface PowerPointPrintJob : IPowerPointPrintJob { }
    public interface VisioPrintJob : IVisioPrintJob { }
    public interface WordPrintJob : IWordPrintJob { }
    public interface WordPrintJobEx : IWordPrintJobEx { }
}

namespace BCL.easyPDF7.Interop.EasyPDFPrinter
{
    using System.Runtime.InteropServices;

    public interface Printer : IPrinter { }

    /// <summary>
    /// The easyPDF printer driver is a device this machine does not have: every print job is
    /// refused as COM refuses a class that is not registered.
    /// </summary>
    public class PrinterClass : Printer
    {
        public string LicenseKey { set { } }

        private static T NoDriver<T>()
        {
            throw new COMException("The easyPDF printer driver is not installed.", unchecked((int)0x80040154));
        }

        public PrintJob PrintJob { get { return NoDriver<PrintJob>(); } }
        public ExcelPrintJob ExcelPrintJob { get { return NoDriver<ExcelPrintJob>(); } }
        public GenericPrintJob GenericPrintJob { get { return NoDriver<GenericPrintJob>(); } }
        public IEPrintJob IEPrintJob { get { return NoDriver<IEPrintJob>(); } }
        public PowerPointPrintJob PowerPointPrintJob { get { return NoDriver<PowerPointPrintJob>(); } }
        public VisioPrintJob VisioPrintJob { get { return NoDriver<VisioPrintJob>(); } }
        public WordPrintJob WordPrintJob { get { return NoDriver<WordPrintJob>(); } }
        public ImagePrintJob ImagePrintJob { get { return NoDriver<ImagePrintJob>(); } }
        public IEExtendedPrintJob IEExtendedPrintJob { get { return NoDriver<IEExtendedPrintJob>(); } }
        public WordPrintJobEx WordPrintJobEx { get { return NoDriver<WordPrintJobEx>(); } }
        public OpenOfficePrintJob OpenOfficePrintJob { get { return NoDriver<OpenOfficePrintJob>(); } }
        public OutlookPrintJob OutlookPrintJob { get { return NoDriver<OutlookPrintJob>(); } }
    }
}

namespace BCL.easyPDF7.Interop.EasyPDFProcessor
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    public interface PDFProcessor : IPDFProcessor { }

    /// <summary>
    /// The PDF processor: text extraction through poppler-utils' pdftotext, linearization through
    /// qpdf. A failure is a COMException carrying the tool's message, as the COM server raised it.
    /// </summary>
    public class PDFProcessorClass : PDFProcessor
    {
        public string LicenseKey { set { } }

        /// <summary>
        /// From and To are zero-based page indices; a negative From starts at the first page and a
        /// To past the end stops at the last. Pages are separated by PageSeparator (a form feed when
        /// none is given), and the text is written in the encoding that CodePage names.
        /// </summary>
        public void ExtractText(string InputFileName, string OutputFileName, object Password = null, object From = null, object To = null, object PageSeparator = null, object CodePage = null)
        {
            string temp = Path.GetTempFileName();
            try
            {
                string range = From == null ? "" : " -f " + (Math.Max(0, Convert.ToInt32(From)) + 1);
                range += To == null ? "" : " -l " + (Convert.ToInt32(To) + 1);
                Run("pdftotext", "-enc UTF-8" + range + PasswordArgs(Password) + " " + Quote(InputFileName) + " " + Quote(temp));
                string text = File.ReadAllText(temp, Encoding.UTF8).TrimEnd('\f');
                if (PageSeparator != null)
                    text = text.Replace("\f", PageSeparator.ToString());
                File.WriteAllText(OutputFileName, text, EncodingOf(CodePage == null ? prcCodePage.PRC_CP_SYSTEM_DEFAULT : (prcCodePage)CodePage));
            }
            finally
            {
                File.Delete(temp);
            }
        }

        public void Linearize(string InputFileName, string OutputFileName, object Password = null)
        {
            string output = InputFileName == OutputFileName ? "--replace-input" : Quote(OutputFileName);
            Run("qpdf", "--linearize" + (Password == null ? "" : " --password=" + Quote(Password.ToString())) + " " + Quote(InputFileName) + " " + output);
        }

        private static Encoding EncodingOf(prcCodePage codePage)
        {
            switch (codePage)
            {
                case prcCodePage.PRC_CP_UTF7:
                    return Encoding.UTF7;
                case prcCodePage.PRC_CP_UTF8:
                    return Encoding.UTF8;
                case prcCodePage.PRC_CP_UNICODE:
                    return Encoding.Unicode;
                default:
                    return Encoding.Default;
            }
        }

        private static string PasswordArgs(object password)
        {
            string value = password == null ? "" : password.ToString();
            return value.Length == 0 ? "" : " -opw " + Quote(value) + " -upw " + Quote(value);
        }

        private static string Quote(string value)
        {
            return "\"" + value.Replace("\"", "\\\"") + "\"";
        }

        private static void Run(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(info))
            {
                string error = process.StandardError.ReadToEnd();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // qpdf answers 3 for a file written with warnings.
                if (process.ExitCode != 0 && !(program == "qpdf" && process.ExitCode == 3))
                    throw new COMException(program + ": " + error.Trim(), unchecked((int)0x80004005));
            }
        }
    }
}

namespace BCL.easyPDF7.Interop.EasyPDFConverter
{
    public interface PDFConverter
    {
        string LicenseKey { set; }
    }

    /// <summary>The easyPDF converter; nothing in the suite converts through it.</summary>
    public class PDFConverterClass : PDFConverter
    {
        public string LicenseKey { set { } }
    }
}

namespace BCL.easyPDF7.Interop.EasyPDFLoader
{
    using BCL.easyPDF7.Interop.EasyPDFPrinter;

    public interface Loader
    {
        string LicenseKey { set; }
        Printer LoadObject(string progId);
    }

    /// <summary>The easyPDF loader: it hands out the printer driver stand-in.</summary>
    public class LoaderClass : Loader
    {
        public string LicenseKey { set { } }

        public Printer LoadObject(string progId)
        {
            return new PrinterClass();
        }
    }
}
