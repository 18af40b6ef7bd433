// Stand-in for the easyPDF 7 COM libraries (printer driver and PDF processor), which are not served.
// The interfaces and enums are the interop declarations kept in 018_PdfPrinting; this file adds the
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
