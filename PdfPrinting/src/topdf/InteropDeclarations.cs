/*
 * Declares the COM enums and interfaces the program uses to drive a PDF print job, a PDF processor
 * and a license manager, plus a plain enum of Office applications. The TypeIdentifier and Guid
 * attributes make each declaration type-equivalent to the matching type in the component's interop
 * assembly, so the runtime treats the two as one type. Calls go through these interfaces straight
 * to the COM objects, with strings marshaled as BSTRs and optional arguments as VARIANTs. Enum
 * values cross COM as integers, so every number here must stay exactly as declared.
 */
using System.Runtime.InteropServices;
using BCL.easyPDF7.Interop.EasyPDFPrinter;
using IsLicense50;

namespace topdf
{
	/// <summary>
	/// An ordinary program enum with no COM attributes; values follow declaration order, Word = 0
	/// through Outlook = 3.
	/// </summary>
	public enum OfficeComponent
	{
		Word,
		Excel,
		PowerPoint,
		Outlook
	}
}

namespace BCL.easyPDF7.Interop.EasyPDFPrinter
{
	/// <summary>
	/// The TypeIdentifier scope and identifier are what the runtime matches for type equivalence,
	/// so they must not change even if the C# name does. Values are implicit: NONE = 0,
	/// FROM_HEADINGS = 1, FROM_BOOKMARKS = 2.
	/// </summary>
	[Guid("873791A2-CC29-4562-BDC5-DEB371DACEFF"), TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnBookmarks")]
	public enum prnBookmarks
	{
		PRN_BOOKMARKS_NONE,
		PRN_BOOKMARKS_FROM_HEADINGS,
		PRN_BOOKMARKS_FROM_BOOKMARKS
	}

	[Guid("583313D3-261D-4A2B-B17D-80E14E24593E"), TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnConversionResult")]
	public enum prnConversionResult
	{
		/// <summary>
		/// Values are explicit and not contiguous, so the numbers, not the declaration order, must
		/// match the component. A new member needs its own explicit value, for example
		/// PRN_CR_PROCESS_GONE_PRINT is -35, not one more than the member above it.
		/// </summary>
		PRN_CR_UNKNOWN = -1,
		PRN_CR_UNKNOWN_INIT = -2,
		PRN_CR_UNKNOWN_PRINT = -3,
		PRN_CR_CONVERSION = -4,
		PRN_CR_CONVERSION_INIT = -5,
		PRN_CR_CONVERSION_PRINT = -6,
		PRN_CR_INITIALIZATION_TIMEOUT = -17,
		PRN_CR_PAGE_CONVERSION_TIMEOUT = -18,
		PRN_CR_FILE_CONVERSION_TIMEOUT = -19,
		PRN_CR_CANCELED = -20,
		PRN_CR_CANCELED_INIT = -21,
		PRN_CR_CANCELED_PRINT = -22,
		PRN_CR_PROCESS_GONE = -33,
		PRN_CR_PROCESS_GONE_INIT = -34,
		PRN_CR_PROCESS_GONE_PRINT = -35,
		PRN_CR_OPEN_APP = -36,
		PRN_CR_OPEN_DOC = -37,
		PRN_CR_SET_PRINTER = -38,
		PRN_CR_SET_TEMP_DATA = -49,
		PRN_CR_SET_APP_SETTING = -50,
		PRN_CR_SET_DOC_SETTING = -51,
		PRN_CR_EXEC_MACRO = -52,
		PRN_CR_PASSWORD_PROTECTED = -53,
		PRN_CR_OUT_OF_MEMORY = -54,
		PRN_CR_NO_FILE_ASSOCIATION = -65,
		PRN_CR_ADDIN_UNKNOWN = -66,
		PRN_CR_ADDIN_NOT_FOUND = -67,
		PRN_CR_ADDIN_CONNECT = -68,
		PRN_CR_ADDIN_EXEC = -69,
		PRN_CR_ADDIN_TIMEOUT = -70,
		PRN_CR_QUQUE_WAIT_TIMEOUT = -81,
		PRN_CR_USER_MISMATCH = -82,
		PRN_CR_XMLLITE_MISSING = -83,
		/// <summary>
		/// Zero is the only non-negative member, so a result is a success when it equals
		/// PRN_CR_SUCCESS and a failure when it is below zero.
		/// </summary>
		PRN_CR_SUCCESS = 0
	}

	[Guid("E8F2C99B-01F8-4188-926E-E5E2C52F7481"), TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnFontEmbedding")]
	public enum prnFontEmbedding
	{
		PRN_FONT_EMBED_NONE,
		PRN_FONT_EMBED_SUBSET,
		PRN_FONT_EMBED_FULLSET
	}

	[Guid("15F59207-8E31-4069-89F7-5E1F7E8C10D8"), TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnFontSubstitution")]
	public enum prnFontSubstitution
	{
		PRN_FONT_SUBST_NONE,
		PRN_FONT_SUBST_TABLE,
		PRN_FONT_SUBST_PDF
	}

	[Guid("6B2EEDCC-17A4-4307-9B96-9B3F8C0A00E5"), TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnImageCompression")]
	public enum prnImageCompression
	{
		PRN_IMAGE_COMPRESS_JPEG,
		PRN_IMAGE_COMPRESS_ZIP,
		PRN_IMAGE_COMPRESS_JPEG2K
	}

	[TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnMsoPaperSize"), Guid("282A78E8-0EE1-4BEF-A379-238DEE920994")]
	public enum prnMsoPaperSize
	{
		/// <summary>
		/// All 42 members take implicit values from their position, so PRN_MSO_PAPER_A4 is 7 and
		/// PRN_MSO_PAPER_CUSTOM is 41. Inserting or reordering a member would shift every value
		/// after it.
		/// </summary>
		PRN_MSO_PAPER_10X14,
		PRN_MSO_PAPER_11X17,
		PRN_MSO_PAPER_LETTER,
		PRN_MSO_PAPER_LETTERSMALL,
		PRN_MSO_PAPER_LEGAL,
		PRN_MSO_PAPER_EXECUTIVE,
		PRN_MSO_PAPER_A3,
		PRN_MSO_PAPER_A4,
		PRN_MSO_PAPER_A4SMALL,
		PRN_MSO_PAPER_A5,
		PRN_MSO_PAPER_B4,
		PRN_MSO_PAPER_B5,
		PRN_MSO_PAPER_CSHEET,
		PRN_MSO_PAPER_DSHEET,
		PRN_MSO_PAPER_ESHEET,
		PRN_MSO_PAPER_FANFOLDLEGALGERMAN,
		PRN_MSO_PAPER_FANFOLDSTDGERMAN,
		PRN_MSO_PAPER_FANFOLDUS,
		PRN_MSO_PAPER_FOLIO,
		PRN_MSO_PAPER_LEDGER,
		PRN_MSO_PAPER_NOTE,
		PRN_MSO_PAPER_QUARTO,
		PRN_MSO_PAPER_STATEMENT,
		PRN_MSO_PAPER_TABLOID,
		PRN_MSO_PAPER_ENVELOPE9,
		PRN_MSO_PAPER_ENVELOPE10,
		PRN_MSO_PAPER_ENVELOPE11,
		PRN_MSO_PAPER_ENVELOPE12,
		PRN_MSO_PAPER_ENVELOPE14,
		PRN_MSO_PAPER_ENVELOPEB4,
		PRN_MSO_PAPER_ENVELOPEB5,
		PRN_MSO_PAPER_ENVELOPEB6,
		PRN_MSO_PAPER_ENVELOPEC3,
		PRN_MSO_PAPER_ENVELOPEC4,
		PRN_MSO_PAPER_ENVELOPEC5,
		PRN_MSO_PAPER_ENVELOPEC6,
		PRN_MSO_PAPER_ENVELOPEC65,
		PRN_MSO_PAPER_ENVELOPEDL,
		PRN_MSO_PAPER_ENVELOPEITALY,
		PRN_MSO_PAPER_ENVELOPEMONARCH,
		PRN_MSO_PAPER_ENVELOPEPERSONAL,
		PRN_MSO_PAPER_CUSTOM
	}

	[Guid("0A24C349-037B-41D4-98FE-72B3FA159340"), TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnOfficePreference")]
	public enum prnOfficePreference
	{
		PRN_MSOFFICE_DIRECT_PRINT,
		PRN_MSOFFICE_EXTENDED_PRINT,
		PRN_MSOFFICE_NATIVE_PDF,
		PRN_OPENOFFICE_NATIVE_PDF
	}

	[Guid("36184CA5-EE18-4449-AA5C-1E3FDD475749"), TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnPaperOrientation")]
	public enum prnPaperOrientation
	{
		PRN_PAPER_ORIENT_PORTRAIT,
		PRN_PAPER_ORIENT_LANDSCAPE
	}

	[Guid("FBD05501-4E76-40B9-818F-103E4804DC14"), TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfAConformance")]
	public enum prnPdfAConformance
	{
		PRN_PDFA_CONFORM_NONE,
		PRN_PDFA_CONFORM_1B,
		PRN_PDFA_CONFORM_1B_TC1
	}

	[Guid("78DB8DDD-B232-4D61-BD6A-43D552505BDA"), TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfXConformance")]
	public enum prnPdfXConformance
	{
		PRN_PDFX_CONFORM_NONE,
		/// <summary>
		/// Only 0, 1 and 3 are named, so casting 2 to this enum gives a value that matches no
		/// member.
		/// </summary>
		PRN_PDFX_CONFORM_1A = 1,
		PRN_PDFX_CONFORM_3 = 3
	}

	[TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnPpColorType"), Guid("695ADB76-D993-439B-B2D3-AFEA902A8965")]
	public enum prnPpColorType
	{
		PRN_PP_PRINT_COLOR,
		PRN_PP_PRINT_GRAYSCALE,
		PRN_PP_PRINT_BLACK_AND_WHITE
	}

	[TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnResult"), Guid("B8E48962-44B2-4280-B4FC-370C80B75B56")]
	public enum prnResult
	{
		/// <summary>
		/// Each value is one more than the one above it, for example -2147155969 + 1 = -2147155968.
		/// All are negative as Int32, with the high bit set as in a failing HRESULT, so they can be
		/// compared with the HResult of a COMException.
		/// </summary>
		PRN_R_UNKNOWN = -2147155969,
		PRN_R_INTERNAL = -2147155968,
		PRN_R_INVALID_PARAM = -2147155967,
		PRN_R_SETUP_INVALID = -2147155966,
		PRN_R_LICENSE_INVALID = -2147155965,
		PRN_R_LICENSE_EXPIRED = -2147155964,
		PRN_R_PRINTER_ACCESS_DENIED = -2147155963,
		PRN_R_PRINTER_NOT_FOUND = -2147155962,
		PRN_R_CANCELED = -2147155961,
		PRN_R_USER_CANCELED = -2147155960,
		PRN_R_OUT_OF_MEMORY = -2147155959,
		PRN_R_CONVERSION_FAILED = -2147155958,
		PRN_R_OPEN_INFILE = -2147155957,
		PRN_R_CREATE_OUTFILE = -2147155956,
		PRN_R_CREATE_TEMPFILE = -2147155955,
		PRN_R_REGISTRY_ACCESS_DENIED = -2147155954,
		PRN_R_FEATURE_NOT_ENABLED = -2147155953,
		PRN_R_FONT_EMBED_FAILED = -2147155952,
		PRN_R_UNSUPPORTED_ICC = -2147155951
	}

	[TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnWmarkAlignment"), Guid("8370136F-C559-4B1A-8471-AA4E70763523")]
	public enum prnWmarkAlignment
	{
		PRN_WMARK_ALIGN_LEFT,
		PRN_WMARK_ALIGN_CENTER,
		PRN_WMARK_ALIGN_RIGHT
	}

	[TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnWmarkHPosition"), Guid("D2DD0E27-A4DA-49D3-B926-46E26C185F41")]
	public enum prnWmarkHPosition
	{
		PRN_WMARK_HPOS_LEFT,
		PRN_WMARK_HPOS_CENTER,
		PRN_WMARK_HPOS_RIGHT
	}

	[Guid("0BF5211F-D0A3-4450-8926-EF2A7A39C393"), TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnWmarkVPosition")]
	public enum prnWmarkVPosition
	{
		PRN_WMARK_VPOS_TOP,
		PRN_WMARK_VPOS_CENTER,
		PRN_WMARK_VPOS_BOTTOM
	}

	[TypeIdentifier("ea8a1e91-64a1-4ddf-bbc5-f89f169d432b", "BCL.easyPDF7.Interop.EasyPDFPrinter.prnWmarkZOrder"), Guid("0DBC6CDD-8630-4E2F-8E6F-AA2A8B9987C5")]
	public enum prnWmarkZOrder
	{
		PRN_WMARK_ZORDER_TOP,
		PRN_WMARK_ZORDER_BOTTOM
	}

	/// <summary>
	/// TypeIdentifier without arguments takes this interface's identity from its Guid. As a
	/// ComImport interface it is dual by default, and member order after the IPrintJob members
	/// decides its vtable slots, so members must not be reordered.
	/// </summary>
	[TypeIdentifier, Guid("AA6B31DB-C018-4B2C-A7D0-3192C3987410"), ComImport]
	public interface IWordPrintJobEx : IPrintJob
	{
		[DispId(1)]
		void PrintOut([In] [MarshalAs(UnmanagedType.BStr)] string InFileName, [In] [MarshalAs(UnmanagedType.BStr)] string OutFileName);

		[DispId(2)]
		PDFSetting PDFSetting
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Unlike the margin and page-size properties below, this one and ConvertBookmarks also
		/// have getters, so their current setting can be read back.
		/// </summary>
		[DispId(50)]
		bool ConvertHyperlinks
		{
			get;
			[param: In]
			set;
		}

		[DispId(51)]
		prnBookmarks ConvertBookmarks
		{
			get;
			[param: In]
			set;
		}

		/// <summary>
		/// The four margin properties have only setters, so reading them from C# does not compile.
		/// </summary>
		[DispId(53)]
		double MarginLeft
		{
			[param: In]
			set;
		}

		[DispId(54)]
		double MarginTop
		{
			[param: In]
			set;
		}

		[DispId(55)]
		double MarginRight
		{
			[param: In]
			set;
		}

		[DispId(56)]
		double MarginBottom
		{
			[param: In]
			set;
		}

		[DispId(57)]
		prnPaperOrientation PaperOrientation
		{
			[param: In]
			set;
		}

		[DispId(58)]
		prnMsoPaperSize PaperSize
		{
			[param: In]
			set;
		}

		[DispId(59)]
		double PageWidth
		{
			[param: In]
			set;
		}

		[DispId(60)]
		double PageHeight
		{
			[param: In]
			set;
		}

		/// <summary>
		/// Write-only, with the value passed as a BSTR; it cannot be read back to check what was
		/// set.
		/// </summary>
		[DispId(61)]
		string DocumentPassword
		{
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(72)]
		bool IncludeDocumentMarkups
		{
			get;
			[param: In]
			set;
		}
	}
}

namespace BCL.easyPDF7.Interop.EasyPDFProcessor
{
	/// <summary>
	/// LicenseKey is write-only, and the two methods both take input and output file names plus
	/// optional VARIANT arguments.
	/// </summary>
	[Guid("7D9E90E1-6396-4E34-B8A3-E03C066970F0"), TypeIdentifier, ComImport]
	public interface IPDFProcessor
	{
		[DispId(1)]
		string LicenseKey
		{
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		/// <summary>
		/// Each [Optional] object argument marshals as a VARIANT. C# callers may omit them, and
		/// omitted ones are passed as Type.Missing; CodePage can take a prcCodePage value.
		/// </summary>
		[DispId(19)]
		void ExtractText([In] [MarshalAs(UnmanagedType.BStr)] string InputFileName, [In] [MarshalAs(UnmanagedType.BStr)] string OutputFileName, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] object Password, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] object From, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] object To, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] object PageSeparator, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] object CodePage);

		[DispId(35)]
		void Linearize([In] [MarshalAs(UnmanagedType.BStr)] string InputFileName, [In] [MarshalAs(UnmanagedType.BStr)] string OutputFileName, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] object Password);
	}

	[Guid("3A30B3DF-D4AB-4E28-9FA0-1B5837A4724A"), TypeIdentifier("cce51f13-59d1-4e99-8187-ac1c2852691b", "BCL.easyPDF7.Interop.EasyPDFProcessor.prcCodePage")]
	public enum prcCodePage
	{
		/// <summary>
		/// Every member is negative; the values are distinct, so each names one code-page choice.
		/// </summary>
		PRC_CP_SYSTEM_DEFAULT = -1,
		PRC_CP_UTF7 = -2,
		PRC_CP_UTF8 = -3,
		PRC_CP_UNICODE = -4
	}
}

namespace IsLicense50
{
	[TypeIdentifier("8d732308-066e-4e85-9d5c-4410eb6bfdbc", "IsLicense50.ELicenseStatus")]
	public enum ELicenseStatus
	{
		/// <summary>
		/// Each value is a distinct power of two, so an int from GetStatus can be tested bit by
		/// bit, for example (status &amp; 4) != 0 for EKeyDemo. There is no [Flags] attribute, so
		/// ToString on a combination such as 6 prints "6" rather than member names.
		/// </summary>
		EKeyPermanent = 2,
		EKeyDemo = 4,
		EKeyInvalid = 8,
		EKeyProductInvalid = 16,
		EKeyVersionInvalid = 32,
		EKeyExpired = 64,
		EKeyTampered = 128,
		EKeyMachineInvalid = 256,
		EKeyNeedsActivation = 512
	}

	[ComImport, TypeIdentifier, Guid("3C4ABAB8-F6D3-4BC3-922D-43715A228CC2")]
	public interface IIsLicenseMgr
	{
		/// <summary>
		/// Takes the key as a BSTR and returns a BSTR.
		/// </summary>
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ValidateLicense([MarshalAs(UnmanagedType.BStr)] string LicenseKey);

		/// <summary>
		/// Returns a plain int rather than ELicenseStatus, so callers cast it or mask it against
		/// the enum values.
		/// </summary>
		[DispId(4)]
		int GetStatus();

		/// <summary>
		/// Every parameter is input-only; the name and both key strings travel as BSTRs, and the
		/// product ID and version numbers as ints.
		/// </summary>
		[DispId(17)]
		void DefineProduct([In] int ProductID, [In] [MarshalAs(UnmanagedType.BStr)] string ProductName, [In] int MajorVersion, [In] int MinorVersion, [In] [MarshalAs(UnmanagedType.BStr)] string EncryptionKey, [In] [MarshalAs(UnmanagedType.BStr)] string PersistenceKey);
	}
}
