/*
 * Reads switches from the command line into static fields, then hands the input PDF to an easyPDF
 * processor that writes its text to a .txt file. The static constructor sets the defaults first,
 * so any switch left out keeps them. Main parses the arguments. Program builds the output name
 * through GetOutputFileName, limits the page range while IsEnabled is set, runs the extraction
 * and, in that case, writes a notice over the start of the result. WriteMessage prints tagged
 * console lines.
 */
using System;
using System.IO;
using System.Text;
using pdf2txt;
using CommandLine;
using CommandLine.Utility;
using BCL.easyPDF7.Interop.EasyPDFProcessor;
using BCL.easyPDF7.Interop.EasyPDFPrinter;


namespace TextExtraction
{
	/// <summary>
	///		Command line tool that extracts the text of a PDF file.
	/// </summary>
	sealed class TextExtractor
	{
		private enum MessageTypes : int
		{
			/// <summary>
			/// The name of each value becomes the tag that WriteMessage prints; BANNER is printed
			/// bare, while ERROR and FATAL_ERROR end the process.
			/// </summary>
			PROCESSING, INFORMATION, WARNING, ERROR, FATAL_ERROR, BANNER, CONVERSION_ERROR
		}

		#region constants & privates

		#region static

		// static privates
		private static Printer mPrinter;
		private static PDFProcessor mPDFProcessor;
		#endregion static
		#endregion constants

		#region variables

		#region static
		//-------------------------------------------------------------------------
		// static variables
		//-------------------------------------------------------------------------

		// Public
		public static bool IsEnabled;
		// Private
		private static string sVersion;
		private static string sRevision;
		private static string mKey;
		private static bool mShowTestMessage;
		private static string mPDFFile;
		private static string mPDFOwnerPassword;
		private static string mPDFUserPassword;
		private static string mOutputFile;
		private static string mOutputPath;
		private static string mPrinterName;
		private static int mFromPage;
		private static int mToPage;
		private static bool mStopOnError;
		/// <summary>
		/// Main looks up switches such as "i" or "pw" through its indexer, and a null result means
		/// the switch was not given.
		/// </summary>
		private static Arguments CommandLine;

		#endregion static
		#endregion variables

		#region methods

		#region private

		#region static

		private static void Main(string[] args)
		{
			mPrinter.LicenseKey = mKey;
			mPDFProcessor.LicenseKey = mKey;

			LicenseManager licence = new LicenseManager();
			licence.readLicence();

			CommandLine = new Arguments(args);

			if (CommandLine["i"] != null)
			{
				mPDFFile = CommandLine["i"];
			}
			if (CommandLine["o"] != null)
			{
				mOutputFile = CommandLine["o"];
			}
			if (CommandLine["p"] != null)
			{
				mOutputPath = CommandLine["p"];
			}
			if (CommandLine["pw"] != null)
			{
				mPDFOwnerPassword = CommandLine["pw"];
			}
			if (CommandLine["uw"] != null)
			{
				mPDFUserPassword = CommandLine["uw"];
			}
			// A value that is not a whole number in Int32 range makes Convert.ToInt32 throw; the
			// error is reported and the process exits with code 1.
			if (CommandLine["f"] != null)
			{
				try
				{
					mFromPage = Convert.ToInt32(CommandLine["f"]);
				}
				catch (System.Exception)
				{
					Console.WriteLine("Invalid page number [f]");
					Environment.Exit(1);
				}
			}

			if (CommandLine["t"] != null)
			{
				try
				{
					mToPage = Convert.ToInt32(CommandLine["t"]);
				}
				catch (System.Exception)
				{
					Console.WriteLine("Invalid page number [t]");
					Environment.Exit(1);
				}
			}

			FileInfo InputFile = new FileInfo(mPDFFile);
			Program(InputFile);
		}

		/// <summary>
		///     Extracts the text of the given PDF file.
		/// </summary>
		/// <example>
		///     pdf2txt.exe
		///     -i inputfile.pdf
		///     -p outputfolder
		///     [-o outputprefix
		///     -pw PasswordOwner
		///     -uw PasswordUser
		///     -f 1 -t 10]
		/// </example>
		private static void Program(FileInfo mInputFile)
		{
			if (mShowTestMessage)
			{
				WriteMessage(MessageTypes.INFORMATION, "test version - pdf files created in test version contain a watermark!", "", "");
			}

			mPDFProcessor.LicenseKey = mKey;
			Printer printer = new PrinterClass();
			PDFProcessor processor = new PDFProcessorClass();

			processor.LicenseKey = mKey;
			printer.LicenseKey = mKey;

			//Processing PDF File...
			string OutputFileName = GetOutputFileName(mInputFile);

			// Test version converts a few pages only
			if (IsEnabled)
			{
				// With the defaults 1 and 10000000 the difference exceeds 3, so only pages 1 to 4
				// are extracted. "-f 2 -t 20" becomes pages 2 to 5, while "-f 2 -t 4" is left as
				// is.
				if ((mToPage - mFromPage) > 3)
				{
					mToPage = mFromPage + 3;
				}
			}
			try
			{
				// Page numbers are passed zero-based, so "-f 2 -t 5" reaches ExtractText as
				// indices 1 and 4. Either password opens the document.
				processor.ExtractText(mInputFile.FullName, OutputFileName, mPDFOwnerPassword ?? mPDFUserPassword, (mFromPage - 1), (mToPage - 1), null, prcCodePage.PRC_CP_UNICODE);

				// Write Lic Message
				if (IsEnabled)
				{
					byte[] OutputFile = Encoding.GetEncoding(852).GetBytes("Text extracted with the test version of pdf2txt.");
					// OpenOrCreate with a seek to 0 overwrites the first bytes of the extracted
					// text with the notice and does not truncate, so any text past the notice's
					// length remains.
					FileStream fs = new FileStream(OutputFileName, FileMode.OpenOrCreate);
					try
					{
						fs.Seek(0, SeekOrigin.Begin);
						fs.Write(OutputFile, 0, OutputFile.Length);
					}
					finally
					{
						fs?.Dispose();
					}
				}
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				// Only COM errors from the extraction are caught here; they are printed, and the
				// process exits with code 1.
				Console.WriteLine(e.Message);
				Environment.Exit(1);
			}
		}

		private static string GetOutputFileName(FileInfo inputFile)
		{
			// Check output folder
			string OutputFileName;
			// A missing output folder is created, along with any missing parent folders, before
			// the name is built.
			if (!Directory.Exists(mOutputPath))
			{
				Directory.CreateDirectory(mOutputPath);
			}

			if (mOutputFile == null)
			{
				// Without "-o", a.pdf from any folder becomes <path>\a.txt, dropping the input
				// folder.
				OutputFileName = Path.Combine(mOutputPath, Path.GetFileNameWithoutExtension(inputFile.FullName) + ".txt");
			} 
			else 
			{
				// With "-o out", a.pdf becomes <path>\out_a.txt.
				string FileName = mOutputFile + "_" + Path.GetFileNameWithoutExtension(inputFile.FullName) + ".txt";
				OutputFileName = Path.Combine(mOutputPath, FileName);
			}

			WriteMessage(MessageTypes.INFORMATION, "Output file: " + OutputFileName, "", "");
			return OutputFileName;
		}

		static void WriteMessage(MessageTypes MessageType, string MessageText, string MessageObject, string MessageID)
		{
			if (MessageObject != "")
			{
				MessageObject = " " + MessageObject;
			}

			if (MessageType != MessageTypes.BANNER)
			{
				Console.WriteLine("{0}{3}: {1}{2} [{4}:{5}]", MessageType.ToString("F"), MessageText, MessageObject, MessageID, sVersion, sRevision);
			}

			switch (MessageType)
			{
				case MessageTypes.BANNER:
					Console.WriteLine(MessageText);
					break;
				case MessageTypes.ERROR:
					if (!mStopOnError)
						Environment.Exit(1);
					else
						Environment.Exit(1000);
					break;
				case MessageTypes.FATAL_ERROR:
					Environment.Exit(1);
					break;
			}
		}
		#endregion static

		#endregion private

		#endregion methods


		#region static constructors

		/// <summary>
		/// Runs once before Main touches any static member, so every field holds these defaults
		/// until a switch overrides it.
		/// </summary>
		static TextExtractor()
		{
			IsEnabled = true;
			sVersion = "7.4.0";
			sRevision = "7.4.0.643";
			mPrinter = new PrinterClass();
			mPDFProcessor = new PDFProcessorClass();
			mKey = "";
			mShowTestMessage = true;

			mPDFFile = null;
			mOutputPath = null;
			mOutputFile = null;
			mPrinterName = null;
			mFromPage = 1;
			mToPage = 10000000;
			mPDFOwnerPassword = null;
			mPDFUserPassword = null;
			mStopOnError = false;
			CommandLine = null;
		}

		#endregion static constructors
	}
}
