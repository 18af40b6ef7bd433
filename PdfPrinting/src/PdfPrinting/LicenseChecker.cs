/*
 * Runs a command-line PDF conversion job from start to finish. It first gives one license key to
 * the library's printer, converter, processor and loader objects. It then empties or creates a
 * per-run work folder under the system temp path, writes a banner, parses the arguments, and loads
 * settings and options before the license check. Next it gets a printer object, prepares the
 * output folders and processes the input directory. Any exception is printed with its stack trace
 * and gives exit code 1; a normal finish writes an information message and returns 0.
 */
using System;
using System.IO;
using CommandLine.Utility;
using BCL.easyPDF7.Interop.EasyPDFLoader;
using BCL.easyPDF7.Interop.EasyPDFPrinter;
using BCL.easyPDF7.Interop.EasyPDFProcessor;
using BCL.easyPDF7.Interop.EasyPDFConverter;

namespace PdfPrinting
{
	internal sealed partial class LicenseChecker
	{
		#region Fields
		private static string LogHeader;
		internal static string AppName;
		private static string label;
		private static string LogFooter;
		private static string OutputDirectory;
		private static bool exitRequested;
		private static string TempDirectory;
		private static bool isProcessed;
		private static bool isRegistered;
		private static CommandLine.Utility.Arguments ParsedArguments;
		private static string Output;
		internal static bool IncludeSubfolders;
		private static string inputDirectory;
		private static string OutputFolder;
		private static string OutputPath;
		private static string ExtraFolder;
		private static bool IsVerbose;
		private static bool ShowBanner;
		private static bool createOutputFolder;
		private static System.IO.FileInfo[] InputFiles;
		private static string pdfTitle;
		private static string extendedPrintExtensions;
		private static string nativePdfExtensions;
		private static string printJobExtensions;
		private static string ErrorPrefix;
		private static string wordExtensions;
		private static string moreWordExtensions;
		private static string excelExtensions;
		private static string visioExtensions;
		private static string outlookExtensions;
		private static string openOfficeExtensions;
		private static string powerPointExtensions;
		private static string ieExtensions;
		private static string ieExtendedExtensions;
		private static string pdfExtensions;
		private static string rejectedExtensions;
		private static bool HasLicenseKey;
		private static bool ConvertBookmarks;
		private static string AuthorName;
		private static bool ConvertHyperlinks;
		private static string DocumentPassword;
		private static int PaperSizeIndex;
		private static bool IsDebug;
		private static BCL.easyPDF7.Interop.EasyPDFPrinter.prnPpColorType colorType;
		private static bool colorTypeSet;
		private static int dpiX;
		private static int dpiY;
		private static bool disableScriptDebugger;
		private static bool displayErrorDialogOnEveryError;
		private static string LicenseKey;
		private static string OutputExtension;
		private static bool duplex;
		private static BCL.easyPDF7.Interop.EasyPDFPrinter.prnImageCompression imageCompression;
		private static bool embedFonts;
		private static int jpegQuality;
		private static bool IsSilent;
		private static int copies;
		private static bool collate;
		private static BCL.easyPDF7.Interop.EasyPDFPrinter.prnFontEmbedding fontEmbedding;
		private static bool fontEmbeddingSet;
		private static BCL.easyPDF7.Interop.EasyPDFPrinter.prnFontSubstitution fontSubstitution;
		private static bool IsEmbedded;
		private static BCL.easyPDF7.Interop.EasyPDFPrinter.prnPaperOrientation paperOrientation;
		private static bool PaperOrientationSet;
		private static BCL.easyPDF7.Interop.EasyPDFPrinter.prnMsoPaperSize PaperSize;
		private static bool PaperSizeSet;
		private static double MarginBottom;
		private static double MarginTop;
		private static double MarginLeft;
		private static double MarginRight;
		private static double PageHeight;
		private static double PageWidth;
		private static int columnIndex;
		private static int rowIndex;
		private static bool UsePdfA;
		private static bool replaceOutputWithCopy;
		private static bool UsePdfX1a;
		private static bool UsePdfX3;
		private static bool LinearizeOutput;
		private static bool UseCompression;
		private static bool addLinks;
		private static BCL.easyPDF7.Interop.EasyPDFConverter.PDFConverter converter;
		private static BCL.easyPDF7.Interop.EasyPDFProcessor.PDFProcessor pdfProcessor;
		/// <summary>
		/// Differs from LicenseKey only by case; this lowercase field is the one Main assigns to
		/// all four library objects.
		/// </summary>
		private static string licenseKey;
		private static BCL.easyPDF7.Interop.EasyPDFPrinter.Printer printer;
		private static BCL.easyPDF7.Interop.EasyPDFLoader.Loader loader;
		private static int pdfaPart;
		private static string OutputFileName;
		private static int ImageResolution;
		private static string inputFileName;
		internal static string DefaultFileName;
		internal static string LicenseFilePath;
		internal static string BackupFolder;
		/// <summary>
		/// Set by Main to a fresh GUID-named folder under the temp path, and used as the work
		/// folder that is cleaned and deleted at the end.
		/// </summary>
		internal static string CurrentPath;
		#endregion

		/// <summary>
		/// Runs the main thread in a single-threaded COM apartment, the apartment in which the
		/// interop printer object is created below.
		/// </summary>
		[STAThread]
		private static int Main(string[] args)
		{
			try
			{
				// The key is given to every library object before anything else runs, so all later
				// calls use it.
				printer.LicenseKey = licenseKey;
				converter.LicenseKey = licenseKey;
				pdfProcessor.LicenseKey = licenseKey;
				loader.LicenseKey = licenseKey;
				// A new GUID for each run keeps concurrent runs from sharing or wiping each
				// other's work folder.
				CurrentPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
				PrepareWorkFolder();
				WriteMessage(MessageTypes.BANNER, OutputDirectory, ConversionHost.Helpers.Helpers2.DecodeString(250978847, 'Á', null, 6), ConversionHost.Helpers.Helpers2.DecodeString(250978840, '6', null, 1));
				LicenseChecker topdfInstance = new LicenseChecker();
				ParsedArguments = new CommandLine.Utility.Arguments(args);
				LoadSettings();
				LoadOptions();
				if (topdfInstance.RunLicenseCheck())
					exitRequested = true;
				// IsReady returns true, so the printer comes from the loader and the CLSID branch
				// is not reached.
				if (IsReady())
					printer = loader.LoadObject(ConversionHost.Helpers.DecodeStringFromAlt(4, '\u0005', 538205433));
				else
					printer = (BCL.easyPDF7.Interop.EasyPDFPrinter.Printer)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(ConversionHost.Helpers.DecodeString(null, 152708378, 6))));
				Initialize();
				PrepareDirectories();
				ProcessDirectory();
				// When IncludeSubfolders is set, this cleanup is skipped and the work folder stays
				// in the temp path.
				if (!IncludeSubfolders)
				{
					CleanDirectory(CurrentPath);
					// Directory.Delete without the recursive flag throws if any file or folder
					// survived CleanDirectory. That exception falls to the catch below and makes
					// the exit code 1.
					if (Directory.Exists(CurrentPath))
						Directory.Delete(CurrentPath);
				}
			}
			catch (Exception ex)
			{
				// Message and stack trace go straight to the console, so this path does not depend
				// on the message helper working.
				Console.WriteLine(string.Concat(ConversionHost.Helpers.DecodeStringFromAlt(3, '\u0018', 538205386), ex.Message, ConversionHost.Helpers.Helpers2.DecodeString(250978954, '¹', null, 2), ex.StackTrace));
				return 1;
			}
			WriteMessage(MessageTypes.INFORMATION, ConversionHost.Helpers.DecodeStringFromAlt(7, '7', 538205381), ConversionHost.Helpers.Helpers2.DecodeString(250978840, 'B', null, 1), ConversionHost.Helpers.Helpers2.DecodeString(250978841, '\u0084', null, 0));
			return 0;
		}

		/// <summary>
		/// Empties the work folder if it already exists, otherwise creates it. Either way
		/// CurrentPath names an empty directory afterwards, unless a deletion failed.
		/// </summary>
		private static void PrepareWorkFolder()
		{
			if (Directory.Exists(CurrentPath))
				CleanDirectory(CurrentPath);
			else
				Directory.CreateDirectory(CurrentPath);
		}

		/// <summary>
		/// Removes every file and subfolder under path but keeps path itself. If path does not
		/// exist, GetFiles throws before anything is deleted.
		/// </summary>
		public static void CleanDirectory(string path)
		{
			var directory = new System.IO.DirectoryInfo(path);
			var files = directory.GetFiles();
			// Each delete has its own try, so a locked file is reported as an error and the loop
			// moves on to the remaining entries.
			for (int i = 0; i < files.Length; i++)
			{
				try
				{
					files[i].Delete();
				}
				catch (Exception ex)
				{
					WriteMessage(MessageTypes.ERROR, ex.Message, ConversionHost.Helpers.Helpers2.DecodeString(250978842, '?', null, 3), ConversionHost.Helpers.Helpers2.DecodeString(250978841, '´', null, 0));
				}
			}
			var subdirectories = directory.GetDirectories();
			for (int i = 0; i < subdirectories.Length; i++)
			{
				try
				{
					// Delete(true) removes the subfolder with all its contents, so one call per
					// top-level subfolder is enough.
					subdirectories[i].Delete(true);
				}
				catch (Exception ex)
				{
					WriteMessage(MessageTypes.ERROR, ex.Message, ConversionHost.Helpers.Helpers2.DecodeString(250978845, '\u001B', null, 4), ConversionHost.Helpers.Helpers2.DecodeString(250978842, 'ª', null, 3));
				}
			}
		}

		private static bool IsReady()
		{
			return true;
		}

		/// <summary>
		/// Has no body, so the call in Main has no effect.
		/// </summary>
		private static void Initialize()
		{
		}

		/// <summary>
		/// The output folder is created only when createOutputFolder is set. Otherwise a missing output
		/// folder is reported as a fatal error. The folder named by ExtraFolder is always
		/// created when it is set and missing.
		/// </summary>
		private static void PrepareDirectories()
		{
			System.IO.DirectoryInfo directory = null;
			try
			{
				// With OutputFolder null, neither the existence check nor the fatal error happens,
				// and only ExtraFolder is handled.
				if (OutputFolder != null)
				{
					directory = new System.IO.DirectoryInfo(OutputFolder);
					if (!directory.Exists)
					{
						if (createOutputFolder)
							directory.Create();
						else
							WriteMessage(MessageTypes.FATAL_ERROR, string.Format(ConversionHost.Helpers.DecodeStringFromAlt(6, 'f', 538205394), OutputFolder), ConversionHost.Helpers.Helpers2.DecodeString(250978842, '²', null, 3), ConversionHost.Helpers.Helpers2.DecodeString(250978846, '$', null, 7));
					}
				}
				// This runs even when createOutputFolder is false or the output folder was
				// reported missing.
				if (ExtraFolder != null)
				{
					directory = new System.IO.DirectoryInfo(ExtraFolder);
					if (!directory.Exists)
						directory.Create();
				}
			}
			catch (Exception ex)
			{
				// Failures from Create, such as access denied or an invalid path, are also
				// reported as fatal, with OutputFolder passed as the second argument even when
				// ExtraFolder failed.
				WriteMessage(MessageTypes.FATAL_ERROR, ex.Message, OutputFolder, ConversionHost.Helpers.Helpers2.DecodeString(250978846, 'Ò', null, 7));
			}
		}
	}
}
