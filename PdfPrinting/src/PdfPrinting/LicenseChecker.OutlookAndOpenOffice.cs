/*
 * Converts one input file to PDF through one of three job types taken from the shared static
 * printer: an extended job with script-debugger and error-dialog settings, an Outlook job, and an
 * OpenOffice job. Each path sets the license key, applies shared settings through
 * ApplyPrintJobSettings, selects at most one conformance, prints to the name from
 * GetOutputFileName, and may then linearize the result with pdfProcessor. On COMException, the
 * extended and OpenOffice paths replace the shared printer and retry through PrintPdfWithPrintJob.
 * The Outlook path instead prints a summary and passes the error to HandleConversionError.
 */
using System;
using System.IO;

using BCL.easyPDF7.Interop.EasyPDFPrinter;
using BCL.easyPDF7.Interop.EasyPDFProcessor;
using System.Runtime.InteropServices;
using PdfPrinting;
using Helpers = PdfPrinting.ConversionHost.Helpers;
using Helpers2 = PdfPrinting.ConversionHost.Helpers.Helpers2;

namespace PdfPrinting
{
    using System;
    internal sealed partial class LicenseChecker
    {
        private static void PrintFileExtended(FileInfo file)
        {
            // Runs before the job is fetched, so it happens even when printing later fails.
            Helpers.DeleteFileOrLog<string>(Helpers.DecodeStringFromAlt(5, ')', 538205084), 146, '\u0086');
            IEExtendedPrintJob printJob = printer.IEExtendedPrintJob;
            printer.LicenseKey = licenseKey;
            // At most one conformance is set. UsePdfA selects PDF/A-1b and wins over both
            // PDF/X flags, and PDF/X-1a wins over PDF/X-3.
            if (UsePdfA)
                printJob.PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
            else if (UsePdfX1a)
                printJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
            else if (UsePdfX3)
                printJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;
            // The output name is computed outside the try block, so the COMException fallback
            // covers only the settings, printing and post-processing steps.
            string outputFile = GetOutputFileName(file);
            try
            {
                // Copies the static options onto the job's IE settings; they must be set before
                // the Save below to be stored.
                printJob.IEExtendedSetting.DisableScriptDebugger = disableScriptDebugger;
                printJob.IEExtendedSetting.DisplayErrorDialogOnEveryError = displayErrorDialogOnEveryError;
                // The IE settings are saved before ApplyPrintJobSettings, so that call starts from
                // the stored script-debugger and error-dialog values.
                printJob.IEExtendedSetting.Save();
                ApplyPrintJobSettings((PrintJob)printJob);
                // The conformance is applied a second time after ApplyPrintJobSettings, which
                // leaves the conformance as it finds it.
                if (UsePdfA)
                    printJob.PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
                else if (UsePdfX1a)
                    printJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
                else if (UsePdfX3)
                    printJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;
                // The input is passed by its full path from GetFullName, and the PDF is written to
                // outputFile.
                printJob.PrintOut(Helpers2.GetFullName<FileSystemInfo>(file, '\u02B6', 671), outputFile);
                if (LinearizeOutput)
                {
                    Helpers.DeleteFileOrLog<string>(Helpers2.DecodeString(250979946, '\u0006', null, 2), 775, '\u0313');
                    // Source and target are the same path, so the printed PDF is rewritten in
                    // place; this runs only after PrintOut has returned without a COMException.
                    pdfProcessor.Linearize(outputFile, outputFile, null);
                }
                if (IncludeSubfolders)
                {
                    Helpers.DeleteFileOrLog<string>(Helpers2.DecodeString(250979847, '\u001A', null, 5), 100, 'p');
                }
            }
            catch (COMException)
            {
                // Replaces the shared static printer with a new instance created from a class id,
                // so every later conversion uses the new object. It then writes a message and
                // retries with PrintPdfWithPrintJob. An exception thrown inside this catch is not
                // handled here.
                printer = (Printer)Helpers2.CreateInstance<Type>(Helpers.GetTypeFromClsid(new Guid(Helpers.DecodeString(null, 152708379, 7)), '\u01AF', 474), 315, '\u0174');
                Console.WriteLine(Helpers2.DecodeString(250980266, 'g', null, 2));
                PrintPdfWithPrintJob(file);
            }
        }

        private static void PrintFileFromOutlook(FileInfo file)
        {
            // The informational message is written before the job is fetched and its settings are
            // applied.
            if (IncludeSubfolders)
            {
                WriteMessage(MessageTypes.INFORMATION, Helpers2.DecodeString(250980252, '\u00D7', null, 5), Helpers2.DecodeString(250978833, 'Z', null, 8), Helpers2.DecodeString(250978846, '`', null, 7));
            }
            OutlookPrintJob printJob = printer.OutlookPrintJob;
            printer.LicenseKey = licenseKey;
            // Only a true addLinks changes the job. When it is false, ConvertAttachments keeps
            // whatever value the job already has.
            if (addLinks)
            {
                printJob.ConvertAttachments = true;
            }
            // In this method the conformance is applied only once, after ApplyPrintJobSettings, so
            // the value chosen here is the one that is kept.
            ApplyPrintJobSettings((PrintJob)printJob);
            if (UsePdfA)
                printJob.PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
            else if (UsePdfX1a)
                printJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
            else if (UsePdfX3)
                printJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;
            string outputFile = GetOutputFileName(file);
            try
            {
                printJob.PrintOut(Helpers2.GetFullName<FileSystemInfo>(file, '\u0326', 783), outputFile);
                if (LinearizeOutput)
                {
                    Helpers.DeleteFileOrLog<string>(Helpers2.DecodeString(250979944, '\u00C5', null, 0), 645, '\u0291');
                    pdfProcessor.Linearize(outputFile, outputFile, null);
                }
                if (IncludeSubfolders)
                {
                    Helpers.DeleteFileOrLog<string>(Helpers2.DecodeString(250979841, ';', null, 3), 636, '\u0268');
                }
            }
            catch (COMException ex)
            {
                // Only when ErrorPrefix matches the decoded text through TextEquals are outputFile
                // and a second decoded path passed to DeleteFileOrLog.
                if (ConversionHost.TextEquals<string, string>(ErrorPrefix, Helpers.DecodeString(null, 152707298, 1), '\u00D7', 142))
                {
                    Helpers.DeleteFileOrLog<string>(outputFile, 571, '\u022E');
                    Helpers.DeleteFileOrLog<string>(Helpers.DecodeString(null, 152707283, 8), 608, '\u0274');
                }
                // PrintSummary is an instance method, so this static method creates a new
                // LicenseChecker just to call it. Unlike the other two paths, this one does not
                // replace the printer or retry; HandleConversionError receives the exception, the
                // job and the file.
                LicenseChecker checker = new LicenseChecker();
                checker.PrintSummary();
                HandleConversionError(ex, (PrintJob)printJob, file);
            }
        }

        /// <summary>
        /// Builds one console line. It starts from a decoded string, appends three decoded parts
        /// through AppendText, then adds the description from a new ConversionHost and a decoded
        /// suffix.
        /// </summary>
        public void PrintSummary()
        {
            ConversionHost host = new ConversionHost();
            string summary = Helpers.DecodeString(null, 152707095, 4);
            summary = ConversionHost.AppendText<string, string>(summary, Helpers.DecodeStringFromAlt(0, 'o', 538204768), 167, 175);
            summary = ConversionHost.AppendText<string, string>(summary, Helpers.DecodeStringFromAlt(6, '\u00FA', 538204904), 848, 856);
            summary = ConversionHost.AppendText<string, string>(summary, Helpers.DecodeStringFromAlt(1, 'V', 538204859), 445, 437);
            summary = summary + host.GetDescription() + Helpers.DecodeStringFromAlt(6, 'x', 538203454);
            Console.WriteLine(summary);
        }

        /// <summary>
        /// Follows the same order as the Outlook path, without an attachment option, and on
        /// COMException falls back like the extended path.
        /// </summary>
        private static void PrintFileFromOpenOffice(FileInfo file)
        {
            if (IncludeSubfolders)
            {
                WriteMessage(MessageTypes.INFORMATION, Helpers2.DecodeString(250980200, '\u00C2', null, 4), Helpers2.DecodeString(250978846, '\u00AE', null, 7), Helpers2.DecodeString(250978844, '\u0003', null, 5));
            }
            OpenOfficePrintJob printJob = printer.OpenOfficePrintJob;
            printer.LicenseKey = licenseKey;
            ApplyPrintJobSettings((PrintJob)printJob);
            if (UsePdfA)
                printJob.PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
            else if (UsePdfX1a)
                printJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
            else if (UsePdfX3)
                printJob.PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;
            string outputFile = GetOutputFileName(file);
            try
            {
                printJob.PrintOut(Helpers2.GetFullName<FileSystemInfo>(file, '\u01A3', 394), outputFile);
                if (LinearizeOutput)
                {
                    Helpers.DeleteFileOrLog<string>(Helpers2.DecodeString(250979948, '\u0090', null, 4), 74, '^');
                    // As in the other paths, linearization overwrites outputFile and runs only if
                    // LinearizeOutput is set.
                    pdfProcessor.Linearize(outputFile, outputFile, null);
                }
                if (IncludeSubfolders)
                {
                    Helpers.DeleteFileOrLog<string>(Helpers2.DecodeString(250979846, '!', null, 4), 95, 'K');
                }
            }
            catch (COMException)
            {
                // Same fallback as the extended path: the shared printer is replaced, a message is
                // written, and PrintPdfWithPrintJob retries the same file.
                printer = (Printer)Helpers2.CreateInstance<Type>(Helpers.GetTypeFromClsid(new Guid(Helpers.DecodeString(null, 152708382, 2)), '\u02A4', 721), 890, '\u0335');
                Console.WriteLine(Helpers2.DecodeString(250980208, '[', null, 7));
                PrintPdfWithPrintJob(file);
            }
        }
    }
}
