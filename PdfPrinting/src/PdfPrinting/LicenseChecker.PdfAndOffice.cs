/*
 * Converts one input file to PDF through the easyPDF printer COM interop, in one of four routines
 * that differ in print job type or Office preference. Each routine takes a job from the shared
 * static printer, sets the license key, applies the common settings and at most one conformance
 * level, prints to the name from GetOutputFileName, and can linearize the result in place. On a
 * COMException, three routines rebuild the printer from a CLSID and retry through another routine,
 * and the static isRegistered and isProcessed flags decide when retrying stops and
 * HandleConversionError reports instead. PrintOfficeNativePdf has no retry path.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace PdfPrinting
{
    sealed partial class LicenseChecker
    {
        /// <summary>
        /// Prints with a standard print job, and falls back to the Office extended-print route on a
        /// COM failure unless isRegistered is already true. Example chain from fresh flags: this
        /// fails, sets isProcessed, calls PrintOfficeExtendedPrint, which fails, sees isProcessed
        /// and reports, so the recursion ends after two attempts.
        /// </summary>
        static void PrintPdfWithPrintJob(FileInfo file)
        {
            // Typed as object, so each use below casts it to the interop PrintJob type, and the
            // catch block can pass it on with an as cast.
            var printJob = default(object);
            // When IncludeSubfolders is set, an extra informational message is written before any
            // printing starts.
            if (IncludeSubfolders)
            {
                WriteMessage(MessageTypes.INFORMATION, ConversionHost.Helpers.DecodeStringFromAlt(6, 'J', 538205032),
                ConversionHost.Helpers.Helpers2.DecodeString(250978833, '\u0012', null, 8),
                ConversionHost.Helpers.Helpers2.DecodeString(250978847, 'ô', null, 6));
            }
            // The job comes from whichever printer instance the static field holds now, which may
            // be one rebuilt by an earlier fallback in this file.
            printJob = printer.PrintJob;
            printer.LicenseKey = licenseKey;

            // The output name is computed before the try block, so an exception thrown here is not
            // handled by the COMException catch.
            var outputFile = GetOutputFileName(file);
            try
            {
                ApplyPrintJobSettings((BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)printJob);

                // Only one conformance setting is applied. The flags are checked in this order, so
                // UsePdfA wins over the other two.
                if (UsePdfA)
                {
                    (printJob as BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob).PDFSetting.StandardPdfAConformance =
                        BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
                }
                else if (UsePdfX1a)
                {
                    ((BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)printJob).PDFSetting.StandardPdfXConformance =
                        BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfXConformance.PRN_PDFX_CONFORM_1A;
                }
                else if (UsePdfX3)
                {
                    (printJob as BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob).PDFSetting.StandardPdfXConformance = 
                        BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfXConformance.PRN_PDFX_CONFORM_3;
                }

                ((BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)printJob).PrintOut(ConversionHost.Helpers.Helpers2.GetFullName<FileSystemInfo>(file, 'Z', 115), outputFile);
                // Linearization runs only after PrintOut returned normally, and it rewrites
                // outputFile onto itself because the same path is given as source and target.
                if (LinearizeOutput)
                {
                    // This delete-or-log call runs before linearizing; its first argument is a
                    // decoded string used as it stands.
                    ConversionHost.Helpers.DeleteFileOrLog<string>(ConversionHost.Helpers.Helpers2.DecodeString(250979944, 'ë', null, 0), 502, 'Ǣ');
                    pdfProcessor.Linearize(outputFile, outputFile, null);
                }
            }
            catch (COMException ex)
            {
                // isRegistered is set by PrintOfficeExtendedPrint before it calls back here, so a
                // failure on that retry is reported instead of starting another fallback.
                if (isRegistered)
                {
                    HandleConversionError(ex, printJob as BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob, file);
                }
                else
                {
                    // A new printer object is created from a CLSID and stored in the shared field,
                    // so the retry and any later calls use it instead of the one that failed.
                    printer = (BCL.easyPDF7.Interop.EasyPDFPrinter.Printer)ConversionHost.Helpers.Helpers2.CreateInstance<Type>(ConversionHost.Helpers.GetTypeFromClsid(new Guid(ConversionHost.Helpers.DecodeString(null, 152708382, 2)), '¡', 212), 985, 'Ζ');
                    // Setting isProcessed before the retry tells PrintOfficeExtendedPrint to
                    // report its own failure rather than call back into this method.
                    isProcessed = true;
                    Console.WriteLine(ConversionHost.Helpers.DecodeString(null, 152707498, 8));
                    PrintOfficeExtendedPrint(file);
                }
            }
        }

        /// <summary>
        /// Prints through an image print job, and on any COMException rebuilds the printer and
        /// retries once with PrintPdfWithPrintJob, which takes over all later fallback decisions.
        /// No flag is read or set here.
        /// </summary>
        static void PrintImagePdf(FileInfo file)
        {
            var printJob = default(BCL.easyPDF7.Interop.EasyPDFPrinter.IPrintJob);
            // As in the other routines, IncludeSubfolders only adds a message; the second message
            // below is written in every case.
            if (IncludeSubfolders)
            {
                WriteMessage(MessageTypes.INFORMATION, ConversionHost.Helpers.Helpers2.DecodeString(250979939, 'í', null, 5),
                                    ConversionHost.Helpers.Helpers2.DecodeString(250978841, 'r', null, 0),
                                    ConversionHost.Helpers.Helpers2.DecodeString(250978847, 'Þ', null, 6));
            }
            WriteMessage(MessageTypes.INFORMATION, ConversionHost.Helpers.Helpers2.DecodeString(250979939, 'r', null, 5),
                                ConversionHost.Helpers.Helpers2.DecodeString(250978846, 'X', null, 7),
                                ConversionHost.Helpers.Helpers2.DecodeString(250978842, '¾', null, 3));
            printJob = printer.ImagePrintJob;
            printer.LicenseKey = licenseKey;

            var outputFile = GetOutputFileName(file);
            try
            {
                // The cast goes through object because the compiler rejects a direct conversion
                // between the two interop types; whether the COM object supports PrintJob is
                // decided only at run time.
                ApplyPrintJobSettings((BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)(object)(BCL.easyPDF7.Interop.EasyPDFPrinter.ImagePrintJob)printJob);

                // Only one conformance setting is applied: PDF/A first, then PDF/X-1a, then
                // PDF/X-3, so setting both PDF/X flags yields PDF/X-1a.
                if (UsePdfA)
                {
                    (printJob as BCL.easyPDF7.Interop.EasyPDFPrinter.ImagePrintJob).PDFSetting.StandardPdfAConformance =
                        BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
                }
                else if (UsePdfX1a)
                {
                    (printJob as BCL.easyPDF7.Interop.EasyPDFPrinter.ImagePrintJob).PDFSetting.StandardPdfXConformance =
                        BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfXConformance.PRN_PDFX_CONFORM_1A;
                }
                else if (UsePdfX3)
                {
                    ((BCL.easyPDF7.Interop.EasyPDFPrinter.ImagePrintJob)printJob).PDFSetting.StandardPdfXConformance =
                        BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfXConformance.PRN_PDFX_CONFORM_3;
                }

                (printJob as BCL.easyPDF7.Interop.EasyPDFPrinter.ImagePrintJob).PrintOut(ConversionHost.Helpers.Helpers2.GetFullName<FileSystemInfo>(file, '˱', 728), outputFile);
                // The job's ConversionResultMessage is logged only on success, because this line
                // follows PrintOut inside the try block.
                WriteMessage(MessageTypes.INFORMATION, ((BCL.easyPDF7.Interop.EasyPDFPrinter.ImagePrintJob)printJob).ConversionResultMessage,
                                ConversionHost.Helpers.Helpers2.DecodeString(250978841, '»', null, 0),
                                ConversionHost.Helpers.Helpers2.DecodeString(250978847, 'Ê', null, 6));
                if (LinearizeOutput)
                {
                    ConversionHost.Helpers.DeleteFileOrLog<string>(ConversionHost.Helpers.Helpers2.DecodeString(250979936, 'Ï', null, 8), 790, '\u0302');
                    pdfProcessor.Linearize(outputFile, outputFile, null);
                }
            }
            catch (COMException)
            {
                // Only COMException is caught here; the printer is recreated so the retry does not
                // reuse the instance whose image job failed.
                printer = (BCL.easyPDF7.Interop.EasyPDFPrinter.Printer)ConversionHost.Helpers.Helpers2.CreateInstance<Type>(ConversionHost.Helpers.GetTypeFromClsid(new Guid(ConversionHost.Helpers.DecodeString(null, 152708378, 6)), '\u034D', 824), 686, 'ˡ');
                Console.WriteLine(ConversionHost.Helpers.DecodeString(null, 152707558, 0));
                PrintPdfWithPrintJob(file);
            }
        }

        /// <summary>
        /// Prints through a standard job with the Office extended-print preference, and on a COM
        /// failure falls back to PrintPdfWithPrintJob unless isProcessed shows this call is itself
        /// already a fallback.
        /// </summary>
        static void PrintOfficeExtendedPrint(FileInfo file)
        {
            var printJob = default(BCL.easyPDF7.Interop.EasyPDFPrinter.IPrintJob);

            if (IncludeSubfolders)
            {
                WriteMessage(MessageTypes.INFORMATION, ConversionHost.Helpers.DecodeStringFromAlt(1, '\u009E', 538205039),
                    ConversionHost.Helpers.Helpers2.DecodeString(250978833, '\u001E', null, 8),
                    ConversionHost.Helpers.Helpers2.DecodeString(250978846, 'U', null, 7));
            }
            WriteMessage(MessageTypes.INFORMATION, ConversionHost.Helpers.DecodeStringFromAlt(1, 'S', 538205041),
                ConversionHost.Helpers.Helpers2.DecodeString(250978846, 'í', null, 7),
                ConversionHost.Helpers.Helpers2.DecodeString(250978841, '\u0005', null, 0));
            // OfficePreference is assigned before the try block, so a COM error while setting it
            // is not caught by this method.
            printJob = printer.PrintJob;
            ((BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)printJob).OfficePreference = 
                BCL.easyPDF7.Interop.EasyPDFPrinter.prnOfficePreference.PRN_MSOFFICE_EXTENDED_PRINT;
            // The key is assigned after the job is fetched and configured, matching the order in
            // PrintOfficeNativePdf.
            printer.LicenseKey = licenseKey;

            var outputFile = GetOutputFileName(file);
            try
            {
                ApplyPrintJobSettings((BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)printJob);

                if (UsePdfA)
                {
                    ((BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)printJob).PDFSetting.StandardPdfAConformance =
                        BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
                }
                else if (UsePdfX1a)
                {
                    ((BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)printJob).PDFSetting.StandardPdfXConformance =
                        BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfXConformance.PRN_PDFX_CONFORM_1A;
                }
                else if (UsePdfX3)
                {
                    (printJob as BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob).PDFSetting.StandardPdfXConformance =
                        BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfXConformance.PRN_PDFX_CONFORM_3;
                }

                ((BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)printJob).PrintOut(ConversionHost.Helpers.Helpers2.GetFullName<FileSystemInfo>(file, 'Ĵ', 285), outputFile);
                if (LinearizeOutput)
                {
                    ConversionHost.Helpers.DeleteFileOrLog<string>(ConversionHost.Helpers.Helpers2.DecodeString(250979949, 'í', null, 5), 942, 'κ');
                    pdfProcessor.Linearize(outputFile, outputFile, null);
                }
            }
            catch (COMException ex)
            {
                // isProcessed is true when PrintPdfWithPrintJob sent the file here after its own
                // failure, so both routes have been tried and the error is reported.
                if (isProcessed)
                {
                    HandleConversionError(ex, printJob as BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob, file);
                }
                else
                {
                    // Setting isRegistered before calling PrintPdfWithPrintJob makes that method
                    // report its failure instead of sending the file back here.
                    isRegistered = true;
                    printer = (BCL.easyPDF7.Interop.EasyPDFPrinter.Printer)ConversionHost.Helpers.Helpers2.CreateInstance<Type>(ConversionHost.Helpers.GetTypeFromClsid(new Guid(ConversionHost.Helpers.DecodeString(null, 152708377, 5)), 'ü', 137), 19, '\\');
                    Console.WriteLine(ConversionHost.Helpers.DecodeStringFromAlt(4, ')', 538205010));
                    PrintPdfWithPrintJob(file);
                }
            }
        } 
    
        /// <summary>
        /// Prints through a standard job with the Office native-PDF preference and has no fallback:
        /// any COMException goes straight to HandleConversionError with the job and file.
        /// </summary>
        static void PrintOfficeNativePdf(FileInfo file)
        {
            var printJob = default(object);
            if (IncludeSubfolders)
            {
                WriteMessage(MessageTypes.INFORMATION, ConversionHost.Helpers.DecodeStringFromAlt(3, 'ß', 538205037),
                                    ConversionHost.Helpers.Helpers2.DecodeString(250978845, '\u0096', null, 4),
                                    ConversionHost.Helpers.Helpers2.DecodeString(250978843, '\u001E', null, 2));
            }
            WriteMessage(MessageTypes.INFORMATION, ConversionHost.Helpers.Helpers2.DecodeString(250979956, 'ç', null, 7),
                                ConversionHost.Helpers.Helpers2.DecodeString(250978833, '.', null, 8),
                                ConversionHost.Helpers.Helpers2.DecodeString(250978843, 'Q', null, 2));
            // The job is fetched from the current shared printer; no instance is rebuilt anywhere
            // in this routine.
            printJob = printer.PrintJob;

            (printJob as BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob).OfficePreference = 
                BCL.easyPDF7.Interop.EasyPDFPrinter.prnOfficePreference.PRN_MSOFFICE_NATIVE_PDF;
            printer.LicenseKey = licenseKey;

            var outputFile = GetOutputFileName(file);
            try
            {
                ApplyPrintJobSettings((BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)printJob);

                if (UsePdfA)
                {
                    (printJob as BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob).PDFSetting.StandardPdfAConformance =
                        BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
                }
                else if (UsePdfX1a)
                {
                    ((BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)printJob).PDFSetting.StandardPdfXConformance =
                        BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfXConformance.PRN_PDFX_CONFORM_1A;
                }
                else if (UsePdfX3)
                {
                    (printJob as BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob).PDFSetting.StandardPdfXConformance =
                        BCL.easyPDF7.Interop.EasyPDFPrinter.prnPdfXConformance.PRN_PDFX_CONFORM_3;
                }

                ((BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)printJob).PrintOut(ConversionHost.Helpers.Helpers2.GetFullName<FileSystemInfo>(file, 'Δ', 957), outputFile);
                // As in the other routines, the PDF is linearized in place only when
                // LinearizeOutput is set and PrintOut succeeded.
                if (LinearizeOutput)
                {
                    ConversionHost.Helpers.DeleteFileOrLog<string>(ConversionHost.Helpers.Helpers2.DecodeString(250979936, '\u0005', null, 8), 696, 'ʬ');
                    pdfProcessor.Linearize(outputFile, outputFile, null);
                }
            }
            catch (COMException ex)
            {
                // A direct cast is used here, unlike the as casts elsewhere, so a job object of
                // another type would throw inside the catch block.
                HandleConversionError(ex, (BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob)printJob, file);
            }
        }
    }
}
