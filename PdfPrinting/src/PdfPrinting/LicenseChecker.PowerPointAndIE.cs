/*
 * Converts one PowerPoint file or one HTML file to PDF through the easyPDF COM printer, using the
 * static printer, pdfProcessor and option fields shared across this partial class. Each method
 * takes its job object from printer, sets the license key and PDF/A or PDF/X conformance, applies
 * its own job settings, then the common ones through ApplyPrintJobSettings, and prints to the path
 * from GetOutputFileName. Linearization then rewrites the PDF in place if requested. On a
 * COMException the shared printer is replaced with a new COM instance and the file is passed to
 * PrintPdfWithPrintJob.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using BCL.easyPDF7.Interop.EasyPDFPrinter;
using BCL.easyPDF7.Interop.EasyPDFProcessor;


namespace PdfPrinting
{
    internal sealed partial class LicenseChecker
    {
		private static void ExportPowerPointToPdf(System.IO.FileInfo file)
		{
			if (IncludeSubfolders) {
				WriteMessage(MessageTypes.INFORMATION, ConversionHost.Helpers.DecodeString(null, 152707233, 4), ConversionHost.Helpers.Helpers2.DecodeString(250978842, '\u0093', null, 3), ConversionHost.Helpers.Helpers2.DecodeString(250978844, 't', null, 5));
			}

			// The job comes from the current static printer, so after a COMException replaces
			// printer, later calls use the new instance.
			PowerPointPrintJob pptJob = printer.PowerPointPrintJob;
			printer.LicenseKey = licenseKey;
			
			if (UsePdfA) {
				pptJob.PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
			} else if (UsePdfX1a) {
				pptJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
			} else if (UsePdfX3) {
				pptJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;
			}

			// GetOutputFileName runs outside the try, so a COMException it throws is not caught by
			// the fallback below.
			string outputFile = GetOutputFileName(file);
			try {
				if (colorTypeSet) {
					pptJob.PrintColorType = colorType;
				}
				// -1 means no value was given, so the job keeps its existing timeout.
				if (dpiX != -1) {
					pptJob.QueueWaitTimeout = dpiX;
				}
				
				ApplyPrintJobSettings((PrintJob)pptJob);
				// Conformance is set again after ApplyPrintJobSettings, so these flags are the
				// values in force when PrintOut runs. The chain picks at most one: UsePdfA
				// wins over UsePdfX1a, which wins over UsePdfX3.
				if (UsePdfA) {
					pptJob.PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
				} else if (UsePdfX1a) {
					pptJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
				} else if (UsePdfX3) {
					pptJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;
				}
				pptJob.PrintOut(file.FullName, outputFile);

				if (LinearizeOutput) {
					ConversionHost.Helpers.DeleteFileOrLog(ConversionHost.Helpers.Helpers2.DecodeString(250979946, '-', null, 2), 990, 'ϊ');
					// Input and output are the same path, so the PDF just written is replaced by
					// its linearized form.
					pdfProcessor.Linearize(outputFile, outputFile, null);
				}
				if (IncludeSubfolders) {
					ConversionHost.Helpers.DeleteFileOrLog(ConversionHost.Helpers.Helpers2.DecodeString(250979844, '\u0096', null, 6), 150, '\u0082');
				}
			} catch(COMException) {
				// Only COMException is caught; any other exception reaches the caller. Assigning
				// the static field makes every later conversion use this new printer.
				printer = (Printer)Activator.CreateInstance(Type.GetTypeFromProgID("BCL.easyPDF7.Printer"));
				Console.WriteLine("PowerPoint - Trying to fire off the printer engine");
				PrintPdfWithPrintJob(file);
			}
		}
		
		private static void ExportIEToPdf(System.IO.FileInfo file)
		{
			ConversionHost.Helpers.DeleteFileOrLog(ConversionHost.Helpers.DecodeString(null, 152707216, 1), 969, 'ϝ');
			if (IncludeSubfolders) {
				WriteMessage(MessageTypes.WARNING, ConversionHost.Helpers.DocumentOperations.ConcatenateArguments(new object[] { ConversionHost.Helpers.DecodeString(null, 152707324, 6), duplex, ConversionHost.Helpers.DecodeString(null, 152707303, 2), paperOrientation }, 'Ȫ', 638), ConversionHost.Helpers.Helpers2.DecodeString(250978840, 'ü', null, 1), ConversionHost.Helpers.Helpers2.DecodeString(250978841, 'ö', null, 0));
			}

			IEPrintJob printJob = printer.IEPrintJob;
			printer.LicenseKey = licenseKey;
			
			if (UsePdfA) {
				printJob.PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
			} else if (UsePdfX1a) {
				printJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
			} else if (UsePdfX3) {
				printJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;
			}

			// Computed before the try, as in the PowerPoint path, so a failure here skips the
			// fallback.
			string outputFile = GetOutputFileName(file);
			try {
				printJob.IESetting.DisableScriptDebugger = disableScriptDebugger;
				printJob.IESetting.DisplayErrorDialogOnEveryError = displayErrorDialogOnEveryError;
				printJob.IESetting.PrintBGColor = duplex;
				if (LicenseKey != null){
					printJob.IESetting.Footer = LicenseKey;
				}
				if (OutputExtension != null) {
					printJob.IESetting.Header = OutputExtension;
				}
				// Each margin uses -1 as "not set"; only the margins that were given override the
				// IE settings.
				if (MarginBottom != -1) {
					printJob.IESetting.MarginBottom = MarginBottom;
				}
				if (MarginTop != -1) {
					printJob.IESetting.MarginTop = MarginTop;
				}
				if (MarginLeft != -1) {
					printJob.IESetting.MarginLeft = MarginLeft;
				}
				if (MarginRight != -1) {
					printJob.IESetting.MarginRight = MarginRight;
				}
				
				// Save runs after every IESetting assignment and before ApplyPrintJobSettings and
				// PrintOut, so all the IE options set above are stored before the page is printed.
				printJob.IESetting.Save();
				ApplyPrintJobSettings((PrintJob)printJob);
				if (UsePdfA) {
					printJob.PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
				} else if (UsePdfX1a) {
					printJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
				} else if (UsePdfX3) {
					printJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;
				}
				printJob.PrintOut(file.FullName, outputFile);
				
				if (LinearizeOutput) {
					ConversionHost.Helpers.DeleteFileOrLog(ConversionHost.Helpers.Helpers2.DecodeString(250979948, 'E', null, 4), 78, 'Z');
					pdfProcessor.Linearize(outputFile, outputFile, null);
				}
				if (IncludeSubfolders) {
					ConversionHost.Helpers.DeleteFileOrLog(ConversionHost.Helpers.Helpers2.DecodeString(250979850, 'é', null, 8), 910, 'Κ');
				}
			} catch(COMException) {
				// Same fallback as the PowerPoint path: the shared printer is recreated from the
				// ProgID and the file goes to PrintPdfWithPrintJob.
				printer = (Printer)Activator.CreateInstance(Type.GetTypeFromProgID("BCL.easyPDF7.Printer"));
				Console.WriteLine("IE HTML - Trying to fire off the printer engine");
				PrintPdfWithPrintJob(file);
			}
		}
	}
}
