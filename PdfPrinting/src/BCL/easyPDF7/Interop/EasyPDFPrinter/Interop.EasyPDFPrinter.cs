/*
 * Declares the COM interfaces that .NET code uses to drive a PDF printer component. IPrinter takes
 * a license key and hands out job objects. Each job exposes PrintOut, which takes an input file
 * name and an output file name, and a PDFSetting object for output options. The specialized job
 * interfaces add format-specific options on top of IPrintJob. Each interface carries a Guid and
 * TypeIdentifier, so the runtime treats it as equivalent to any other definition with the same
 * GUID. Declaration order fixes vtable slots for early-bound calls, and the DispId values serve
 * late-bound IDispatch callers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BCL.easyPDF7.Interop.EasyPDFPrinter
{
    /// <summary>
    /// Spreadsheet job options layered over IPrintJob. Base members not redeclared here, such as
    /// the timeouts and result properties, resolve to IPrintJob, so the runtime queries the object
    /// for IPrintJob's GUID when they are used.
    /// </summary>
    [ComImport]
    [Guid("16F5D5CB-4B4B-4116-874C-6D7AF9A80973")]
    [TypeIdentifier]
    public interface IExcelPrintJob : IPrintJob
    {
        /// <summary>
        /// Redeclared with new so this interface has its own slot for it. It keeps DispId 1 from
        /// IPrintJob, so late-bound callers reach the same member either way. Both file names go in
        /// as BSTRs.
        /// </summary>
        [DispId(1)]
        new void PrintOut([MarshalAs(UnmanagedType.BStr), In] string InFileName, [MarshalAs(UnmanagedType.BStr), In] string OutFileName);

        /// <summary>
        /// Read-only. The returned object is marshaled as an interface pointer and keeps DispId 2
        /// from the base declaration.
        /// </summary>
        new PDFSetting PDFSetting
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Readable and writable, unlike the layout setters below. The getter and setter share
        /// DispId 50 as the get and put halves of one COM property.
        /// </summary>
        bool PrintAllSheets
        {
            [DispId(50)]
            get;
            [DispId(50)]
            [param: In]
            set;
        }

        /// <summary>
        /// Setter only, so C# code can assign the margins but cannot read them back through this
        /// interface. The four margins take consecutive DispIds 51 to 54 in left, top, right,
        /// bottom order.
        /// </summary>
        double MarginLeft
        {
            [DispId(51)]
            [param: In]
            set;
        }

        double MarginTop
        {
            [DispId(52)]
            [param: In]
            set;
        }

        double MarginRight
        {
            [DispId(53)]
            [param: In]
            set;
        }

        double MarginBottom
        {
            [DispId(54)]
            [param: In]
            set;
        }

        /// <summary>
        /// Orientation and paper size are also set-only, taking prnPaperOrientation and
        /// prnMsoPaperSize values.
        /// </summary>
        prnPaperOrientation PaperOrientation
        {
            [DispId(55)]
            [param: In]
            set;
        }

        prnMsoPaperSize PaperSize
        {
            [DispId(56)]
            [param: In]
            set;
        }

        /// <summary>
        /// Set-only and marshaled as a BSTR. With no getter, a password assigned here cannot be
        /// read back through this interface.
        /// </summary>
        string DocumentPassword
        {
            [DispId(57)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }

    /// <summary>
    /// Adds nothing beyond redeclaring PrintOut and PDFSetting. Timeouts, results and
    /// OfficePreference still come from IPrintJob.
    /// </summary>
    [ComImport]
    [Guid("C6F1AC3D-3C0A-4B39-B2A5-B7CB6E9CAE6A")]
    [TypeIdentifier]
    public interface IGenericPrintJob : IPrintJob
    {
        [DispId(1)]
        new void PrintOut([MarshalAs(UnmanagedType.BStr), In] string InFileName, [MarshalAs(UnmanagedType.BStr), In] string OutFileName);

        new PDFSetting PDFSetting
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Its one extra member returns an IEExtendedSetting object under DispId 50, the same DispId
    /// that IIEPrintJob uses for IESetting.
    /// </summary>
    [ComImport]
    [Guid("945EA944-79EE-46FD-8718-1E2CB002BF17")]
    [TypeIdentifier]
    public interface IIEExtendedPrintJob : IPrintJob
    {
        [DispId(1)]
        new void PrintOut([MarshalAs(UnmanagedType.BStr), In] string InFileName, [MarshalAs(UnmanagedType.BStr), In] string OutFileName);

        new PDFSetting PDFSetting
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IEExtendedSetting IEExtendedSetting
        {
            [DispId(50)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Holds only the script debugger and error dialog switches. Their DispIds 9 and 10 match the
    /// same-named properties of IIESetting.
    /// </summary>
    [ComImport]
    [Guid("9E456C43-BBC8-458F-B883-F4AA40902546")]
    [TypeIdentifier]
    public interface IIEExtendedSetting
    {
        /// <summary>
        /// Save has no PreserveSig, so a failing HRESULT from the component surfaces as a thrown
        /// exception rather than a return value.
        /// </summary>
        [DispId(1)]
        void Save();

        bool DisableScriptDebugger
        {
            [DispId(9)]
            get;
            [DispId(9)]
            [param: In]
            set;
        }

        bool DisplayErrorDialogOnEveryError
        {
            [DispId(10)]
            get;
            [DispId(10)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Job that exposes an IESetting object under DispId 50 for header, footer, margin and
    /// background options.
    /// </summary>
    [ComImport]
    [Guid("2A9A9422-70BD-4BEB-9882-9C87A4A2625A")]
    [TypeIdentifier]
    public interface IIEPrintJob : IPrintJob
    {
        [DispId(1)]
        new void PrintOut([MarshalAs(UnmanagedType.BStr), In] string InFileName, [MarshalAs(UnmanagedType.BStr), In] string OutFileName);

        new PDFSetting PDFSetting
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IESetting IESetting
        {
            [DispId(50)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Page layout settings reached through IIEPrintJob. Every property here has both a getter and
    /// a setter sharing one DispId, unlike the set-only margins in IExcelPrintJob and
    /// IWordPrintJob.
    /// </summary>
    [ComImport]
    [Guid("ADD7AEA6-6AE6-46A7-885C-6E915937FABD")]
    [TypeIdentifier]
    public interface IIESetting
    {
        [DispId(1)]
        void Save();

        /// <summary>
        /// Header and Footer cross as BSTRs in both directions, and a null string is passed as a
        /// null BSTR.
        /// </summary>
        string Header
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(2)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        string Footer
        {
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(3)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Margins use DispIds 4 through 7 in left, top, right, bottom order, matching declaration
        /// order, which also fixes their vtable slots.
        /// </summary>
        double MarginLeft
        {
            [DispId(4)]
            get;
            [DispId(4)]
            [param: In]
            set;
        }

        double MarginTop
        {
            [DispId(5)]
            get;
            [DispId(5)]
            [param: In]
            set;
        }

        double MarginRight
        {
            [DispId(6)]
            get;
            [DispId(6)]
            [param: In]
            set;
        }

        double MarginBottom
        {
            [DispId(7)]
            get;
            [DispId(7)]
            [param: In]
            set;
        }

        /// <summary>
        /// Background printing and the two script options follow under DispIds 8, 9 and 10.
        /// </summary>
        bool PrintBGColor
        {
            [DispId(8)]
            get;
            [DispId(8)]
            [param: In]
            set;
        }

        bool DisableScriptDebugger
        {
            [DispId(9)]
            get;
            [DispId(9)]
            [param: In]
            set;
        }

        bool DisplayErrorDialogOnEveryError
        {
            [DispId(10)]
            get;
            [DispId(10)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Image jobs also redeclare ConversionResultMessage, keeping DispId 9 from IPrintJob.
    /// ConversionResult itself is still reached through the base interface.
    /// </summary>
    [ComImport]
    [Guid("E29AF28B-BC17-4D17-9FF7-0A71D32B8EEA")]
    [TypeIdentifier]
    public interface IImagePrintJob : IPrintJob
    {
        [DispId(1)]
        new void PrintOut([MarshalAs(UnmanagedType.BStr), In] string InFileName, [MarshalAs(UnmanagedType.BStr), In] string OutFileName);

        new PDFSetting PDFSetting
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Read-only BSTR. This redeclaration hides the base one for C# code holding an
        /// IImagePrintJob reference.
        /// </summary>
        new string ConversionResultMessage
        {
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Adds nothing beyond the two redeclared base members.
    /// </summary>
    [ComImport]
    [Guid("E3738022-6ED9-4A52-9D56-DE1BAB008BC4")]
    [TypeIdentifier]
    public interface IOpenOfficePrintJob : IPrintJob
    {
        [DispId(1)]
        new void PrintOut([MarshalAs(UnmanagedType.BStr), In] string InFileName, [MarshalAs(UnmanagedType.BStr), In] string OutFileName);

        new PDFSetting PDFSetting
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Adds ConvertAttachments, readable and writable under DispId 51. No member of this interface
    /// uses DispId 50.
    /// </summary>
    [ComImport]
    [Guid("A0ED11D6-0D0F-442A-A271-F27F981DC3BC")]
    [TypeIdentifier]
    public interface IOutlookPrintJob : IPrintJob
    {
        [DispId(1)]
        new void PrintOut([MarshalAs(UnmanagedType.BStr), In] string InFileName, [MarshalAs(UnmanagedType.BStr), In] string OutFileName);

        new PDFSetting PDFSetting
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        bool ConvertAttachments
        {
            [DispId(51)]
            get;
            [DispId(51)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Conversion options for the PDF output. Scalar options are ordinary properties. Per-watermark
    /// options take an Index argument and so appear as get_/set_ method pairs, because C# cannot
    /// declare named properties that take parameters.
    /// </summary>
    [ComImport]
    [Guid("3422668B-3AD7-4A4A-B7B5-7BF1DE46C11D")]
    [TypeIdentifier]
    public interface IPDFSetting
    {
        [DispId(1)]
        void Reset();

        prnFontEmbedding FontEmbedding
        {
            [DispId(5)]
            get;
            [DispId(5)]
            [param: In]
            set;
        }

        prnFontSubstitution FontSubstitution
        {
            [DispId(6)]
            get;
            [DispId(6)]
            [param: In]
            set;
        }

        bool ImageDownsizing
        {
            [DispId(7)]
            get;
            [DispId(7)]
            [param: In]
            set;
        }

        /// <summary>
        /// Resolution and JPEG quality are plain ints, and nothing on this side checks their range
        /// before they reach the component.
        /// </summary>
        int ImageDownsizeResolution
        {
            [DispId(8)]
            get;
            [DispId(8)]
            [param: In]
            set;
        }

        prnImageCompression ImageCompression
        {
            [DispId(9)]
            get;
            [DispId(9)]
            [param: In]
            set;
        }

        int ImageJPEGQuality
        {
            [DispId(10)]
            get;
            [DispId(10)]
            [param: In]
            set;
        }

        /// <summary>
        /// The one parameterized property written as a C# indexer. IndexerName gives it the
        /// metadata name Watermark instead of Item, and C# callers write setting[i]. Getter and
        /// setter share DispId 20.
        /// </summary>
        [IndexerName("Watermark")]
        bool this[[In] int Index]
        {
            [DispId(20)]
            get;
            [DispId(20)]
            [param: In]
            set;
        }

        /// <summary>
        /// Each get_/set_ pair shares one DispId, so late-bound callers see a single indexed
        /// property. For example, set_WatermarkText(0, text) writes the value that
        /// get_WatermarkText(0) later returns.
        /// </summary>
        [DispId(21)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_WatermarkText([In] int Index);
        [DispId(21)]
        void set_WatermarkText([In] int Index, [In] [MarshalAs(UnmanagedType.BStr)] string pVal);

        [DispId(22)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_WatermarkFontName([In] int Index);
        [DispId(22)]
        void set_WatermarkFontName([In] int Index, [In] [MarshalAs(UnmanagedType.BStr)] string pVal);

        /// <summary>
        /// Font size and angle are ints, while the vertical offset further down is a double.
        /// </summary>
        [DispId(23)]
        int get_WatermarkFontSize([In] int Index);
        [DispId(23)]
        void set_WatermarkFontSize([In] int Index, [In] int pVal);

        [DispId(25)]
        int get_WatermarkAngle([In] int Index);
        [DispId(25)]
        void set_WatermarkAngle([In] int Index, [In] int pVal);

        [DispId(26)]
        bool get_WatermarkFirstPageOnly([In] int Index);
        [DispId(26)]
        void set_WatermarkFirstPageOnly([In] int Index, [In] bool pVal);

        /// <summary>
        /// Z-order, horizontal and vertical position, and alignment each take their own prnWmark
        /// enumeration.
        /// </summary>
        [DispId(27)]
        prnWmarkZOrder get_WatermarkZOrder([In] int Index);
        [DispId(27)]
        void set_WatermarkZOrder([In] int Index, [In] prnWmarkZOrder pVal);

        [DispId(29)]
        prnWmarkHPosition get_WatermarkHPosition([In] int Index);
        [DispId(29)]
        void set_WatermarkHPosition([In] int Index, [In] prnWmarkHPosition pVal);

        [DispId(30)]
        prnWmarkVPosition get_WatermarkVPosition([In] int Index);
        [DispId(30)]
        void set_WatermarkVPosition([In] int Index, [In] prnWmarkVPosition pVal);

        [DispId(31)]
        prnWmarkAlignment get_WatermarkTextAlignment([In] int Index);
        [DispId(31)]
        void set_WatermarkTextAlignment([In] int Index, [In] prnWmarkAlignment pVal);

        [DispId(33)]
        double get_WatermarkVOffset([In] int Index);
        [DispId(33)]
        void set_WatermarkVOffset([In] int Index, [In] double pVal);

        /// <summary>
        /// After the watermark group, DispIds jump to 70, 79 and 80.
        /// </summary>
        bool FontEmbedAsType0
        {
            [DispId(70)]
            get;
            [DispId(70)]
            [param: In]
            set;
        }

        prnPdfAConformance StandardPdfAConformance
        {
            [DispId(79)]
            get;
            [DispId(79)]
            [param: In]
            set;
        }

        prnPdfXConformance StandardPdfXConformance
        {
            [DispId(80)]
            get;
            [DispId(80)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Adds PrintColorType and QueueWaitTimeout, both readable and writable under DispIds 50 and
    /// 51.
    /// </summary>
    [ComImport]
    [Guid("BC691310-36FC-447C-A64D-3935373DE9D0")]
    [TypeIdentifier]
    public interface IPowerPointPrintJob : IPrintJob
    {
        [DispId(1)]
        new void PrintOut([MarshalAs(UnmanagedType.BStr), In] string InFileName, [MarshalAs(UnmanagedType.BStr), In] string OutFileName);

        new PDFSetting PDFSetting
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        prnPpColorType PrintColorType
        {
            [DispId(50)]
            get;
            [DispId(50)]
            [param: In]
            set;
        }

        int QueueWaitTimeout
        {
            [DispId(51)]
            get;
            [DispId(51)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Base job interface. PrintOut and PDFSetting are declared first and take the first slots.
    /// Each derived interface redeclares them with the same DispIds 1 and 2.
    /// </summary>
    [ComImport]
    [Guid("177CF71A-FFC7-40CA-BE6E-9821D9C54B47")]
    [TypeIdentifier]
    public interface IPrintJob
    {
        /// <summary>
        /// Both paths are BSTRs marked In, so nothing is marshaled back into the caller's strings.
        /// </summary>
        [DispId(1)]
        void PrintOut([MarshalAs(UnmanagedType.BStr), In] string InFileName, [MarshalAs(UnmanagedType.BStr), In] string OutFileName);

        PDFSetting PDFSetting
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The timeouts and OfficePreference are readable and writable. The result properties below
        /// have getters only.
        /// </summary>
        int PageConversionTimeout
        {
            [DispId(4)]
            get;
            [DispId(4)]
            [param: In]
            set;
        }

        int FileConversionTimeout
        {
            [DispId(5)]
            get;
            [DispId(5)]
            [param: In]
            set;
        }

        /// <summary>
        /// Read-only results with no setters, so only the component can fill them in.
        /// </summary>
        prnConversionResult ConversionResult
        {
            [DispId(8)]
            get;
        }

        string ConversionResultMessage
        {
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string PrinterResultMessage
        {
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        prnOfficePreference OfficePreference
        {
            [DispId(17)]
            get;
            [DispId(17)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Entry interface. LicenseKey is set-only and cannot be read back. Each getter returns a job
    /// object of its own type, marshaled as an interface pointer.
    /// </summary>
    [ComImport]
    [Guid("BE2FC78E-E9DD-4913-A8F4-1E1BF1ADE6C1")]
    [TypeIdentifier]
    public interface IPrinter
    {
        string LicenseKey
        {
            [DispId(2)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Job getters use DispIds 10 to 16, then 20, then 24 to 27.
        /// </summary>
        PrintJob PrintJob
        {
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        ExcelPrintJob ExcelPrintJob
        {
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        GenericPrintJob GenericPrintJob
        {
            [DispId(12)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IEPrintJob IEPrintJob
        {
            [DispId(13)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        PowerPointPrintJob PowerPointPrintJob
        {
            [DispId(14)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        VisioPrintJob VisioPrintJob
        {
            [DispId(15)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        WordPrintJob WordPrintJob
        {
            [DispId(16)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        ImagePrintJob ImagePrintJob
        {
            [DispId(20)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IEExtendedPrintJob IEExtendedPrintJob
        {
            [DispId(24)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        WordPrintJobEx WordPrintJobEx
        {
            [DispId(25)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        OpenOfficePrintJob OpenOfficePrintJob
        {
            [DispId(26)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        OutlookPrintJob OutlookPrintJob
        {
            [DispId(27)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Adds only PrintScale, a set-only int under DispId 53.
    /// </summary>
    [ComImport]
    [Guid("BBBB0F56-8D01-4967-82F5-376997F834CA")]
    [TypeIdentifier]
    public interface IVisioPrintJob : IPrintJob
    {
        [DispId(1)]
        new void PrintOut([MarshalAs(UnmanagedType.BStr), In] string InFileName, [MarshalAs(UnmanagedType.BStr), In] string OutFileName);

        new PDFSetting PDFSetting
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        int PrintScale
        {
            [DispId(53)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Hyperlink and bookmark switches and BookmarkDepth are readable and writable. Margins,
    /// orientation, paper size, page width and height, and the password are set-only.
    /// </summary>
    [ComImport]
    [Guid("19A9261E-108F-4630-A510-3C471F4CCDA3")]
    [TypeIdentifier]
    public interface IWordPrintJob : IPrintJob
    {
        [DispId(1)]
        new void PrintOut([MarshalAs(UnmanagedType.BStr), In] string InFileName, [MarshalAs(UnmanagedType.BStr), In] string OutFileName);

        new PDFSetting PDFSetting
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        bool ConvertHyperlinks
        {
            [DispId(50)]
            get;
            [DispId(50)]
            [param: In]
            set;
        }

        bool ConvertBookmarks
        {
            [DispId(51)]
            get;
            [DispId(51)]
            [param: In]
            set;
        }

        /// <summary>
        /// BookmarkDepth is typed as a string rather than a number and crosses as a BSTR both ways.
        /// </summary>
        string BookmarkDepth
        {
            [DispId(52)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(52)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        double MarginLeft
        {
            [DispId(53)]
            [param: In]
            set;
        }

        double MarginTop
        {
            [DispId(54)]
            [param: In]
            set;
        }

        double MarginRight
        {
            [DispId(55)]
            [param: In]
            set;
        }

        double MarginBottom
        {
            [DispId(56)]
            [param: In]
            set;
        }

        prnPaperOrientation PaperOrientation
        {
            [DispId(57)]
            [param: In]
            set;
        }

        prnMsoPaperSize PaperSize
        {
            [DispId(58)]
            [param: In]
            set;
        }

        /// <summary>
        /// Page width and height are set-only doubles under DispIds 59 and 60, next to PaperSize.
        /// </summary>
        double PageWidth
        {
            [DispId(59)]
            [param: In]
            set;
        }

        double PageHeight
        {
            [DispId(60)]
            [param: In]
            set;
        }

        string DocumentPassword
        {
            [DispId(61)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
