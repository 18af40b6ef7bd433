/*
 * Converts Word documents and Excel workbooks to PDF through the easyPDF printer COM objects,
 * driven by static settings of LicenseChecker. Each method takes a print job from the shared
 * printer field, sets the license key, copies each option that was set onto the job, derives an
 * output path from the source file, prints, and can linearize the PDF in place. The Word method
 * creates a fresh printer before it starts, while the Excel method uses whatever printer is
 * already held. On a COMException both put a new COM instance into the shared printer field and
 * retry through PrintPdfWithPrintJob.
 */
using BCL.easyPDF7.Interop.EasyPDFPrinter;
using BCL.easyPDF7.Interop.EasyPDFProcessor;
using CommandLine.Utility;
using System;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;

namespace PdfPrinting
{
    internal sealed partial class LicenseChecker
    {
        /// <summary>
        /// Print a Word document using the WordPrintJobEx interface.
        /// </summary>
        ///
        /// <param name="sourceFile">The source file.</param>
        ///
        private static void PrintWordToPdf(FileInfo sourceFile)
        {
            // Typed as the interface so the common PaperSize and MarginBottom setters are reached
            // directly; Word-only options go through a WordPrintJobEx cast.
            IWordPrintJobEx printJob;

            if (IncludeSubfolders)
                WriteMessage(MessageTypes.INFORMATION, ConversionHost.Helpers.Helpers2.DecodeString(250979883, 'X', null, 0), ConversionHost.Helpers.Helpers2.DecodeString(250978845, 'G', null, 4), ConversionHost.Helpers.Helpers2.DecodeString(250978841, 'Ý', null, 0));

            // A new printer COM object is made for every Word conversion and stored in the shared
            // printer field, so later code that reads printer sees this instance.
            printer = (Printer)ConversionHost.Helpers.Helpers2.CreateInstance<Type>(ConversionHost.Helpers.GetTypeFromClsid(new Guid(ConversionHost.Helpers.DecodeString(null, 152708372, 8)), 'Ŧ', 275), 1012, 'λ');

            printJob = printer.WordPrintJobEx;

            // -1 means "not given" here and for every margin and page dimension below. A size
            // chosen by index is set first so that an explicit PaperSize, applied further down
            // when PaperSizeSet is true, replaces it; for example index 5 plus PaperSizeSet ends
            // with the PaperSize value.
            if (PaperSizeIndex != -1)
                printJob.PaperSize = CreateInstance<prnMsoPaperSize>(PaperSizeIndex);

            // The license key goes on the printer after the job is obtained but before PrintOut
            // runs.
            printer.LicenseKey = licenseKey;

            // AuthorName is only used to build the text passed to the helper below; no author
            // property is set on the job.
            if (AuthorName != null && ConversionHost.Helpers.IsNotEqual<string, string>(AuthorName, ConversionHost.Helpers.Helpers2.DecodeString(250978842, 'Ñ', null, 3), 'ŭ', 359))
            {
                if (IncludeSubfolders)
                    ConversionHost.Helpers.DeleteFileOrLog<string>(ConversionHost.ConcatStrings<string, string>(ConversionHost.Helpers.DecodeStringFromAlt(6, '\u00AD', 538205154), AuthorName, 621, 613), 637, 'ɩ');
            }

            (printJob as WordPrintJobEx).ConvertHyperlinks = ConvertHyperlinks;

            if (DocumentPassword != null)
            {
                // The password appears as eight asterisks, so the built text never contains the
                // real value.
                if (IncludeSubfolders)
                    ConversionHost.Helpers.DeleteFileOrLog<string>(ConversionHost.ConcatStrings<string, string>(ConversionHost.Helpers.DecodeString(null, 152707435, 2), "********", 385, 393), 270, 'Ě');

                (printJob as WordPrintJobEx).DocumentPassword = DocumentPassword;
            }

            if (PaperOrientationSet)
            {
                if (IncludeSubfolders)
                    ConversionHost.Helpers.DeleteFileOrLog<string>(DocumentHelpers.ConcatToString<object, object>(ConversionHost.Helpers.Helpers2.DecodeString(250979896, ';', null, 6), paperOrientation, 666, 649), 441, 'ƭ');

                (printJob as WordPrintJobEx).PaperOrientation = paperOrientation;
            }

            if (PaperSizeSet)
            {
                if (IncludeSubfolders)
                    ConversionHost.Helpers.DeleteFileOrLog<string>(DocumentHelpers.ConcatToString<object, object>(ConversionHost.Helpers.DecodeString(null, 152707418, 7), PaperSize, 172, 191), 784, '\u0304');

                printJob.PaperSize = PaperSize;
            }

            // Each margin and page dimension is copied only when it differs from -1, so an unset
            // value leaves the job's own default, while zero counts as a real value and is
            // applied.
            if (MarginBottom != -1)
                printJob.MarginBottom = MarginBottom;

            if (MarginTop != -1)
                (printJob as WordPrintJobEx).MarginTop = MarginTop;

            if (MarginLeft != -1)
                (printJob as WordPrintJobEx).MarginLeft = MarginLeft;

            if (MarginRight != -1)
                (printJob as WordPrintJobEx).MarginRight = MarginRight;

            if (PageHeight != -1)
                (printJob as WordPrintJobEx).PageHeight = PageHeight;

            if (PageWidth != -1)
                (printJob as WordPrintJobEx).PageWidth = PageWidth;

            // When bookmarks are requested they are built from document headings; no other
            // bookmark source is used here.
            if (ConvertBookmarks)
                (printJob as WordPrintJobEx).ConvertBookmarks = prnBookmarks.PRN_BOOKMARKS_FROM_HEADINGS;

            // Includes document markups in the output PDF file
            if (UseCompression)
                (printJob as WordPrintJobEx).IncludeDocumentMarkups = true;

            // Shared settings are applied before the PDF/A and PDF/X levels below, so those level
            // assignments are the last ones made on the job. PDF/A and a PDF/X level can both end
            // up set on the same Word job.
            ApplyPrintJobSettings(printJob as PrintJob);

            if (UsePdfA)
                (printJob as WordPrintJobEx).PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;

            // PDF/X-1a takes precedence; PDF/X-3 is used only when UsePdfX1a is false.
            if (UsePdfX1a)
            {
                ((WordPrintJobEx)printJob).PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
            }
            else if (UsePdfX3)
                (printJob as WordPrintJobEx).PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;

            string outputFileName = GetOutputFileName(sourceFile);

            try
            {
                // Print the document using the provided printer.
                printJob.PrintOut(ConversionHost.Helpers.Helpers2.GetFullName<FileSystemInfo>(sourceFile, 'ɭ', 580), outputFileName);

                // Linearize the transformed output PDF.
                if (LinearizeOutput)
                {
                    ConversionHost.Helpers.DeleteFileOrLog<string>(ConversionHost.Helpers.Helpers2.DecodeString(250979936, 'j', null, 8), 148, '\u0080');
                    // Linearization reads and writes the same path, replacing the printed file in
                    // place; it relies on the shared pdfProcessor already existing.
                    pdfProcessor.Linearize(outputFileName, outputFileName, null);
                }

                if (IncludeSubfolders)
                    Console.WriteLine(ConversionHost.Helpers.Helpers2.DecodeString(250979847, 'Î', null, 5));
            }
            catch (COMException)
            {
                // Only COMException is caught; an exception of any other type leaves the method.
                // The replacement printer is stored in the shared field before the fallback runs,
                // so PrintPdfWithPrintJob and later conversions use it. The fallback receives the
                // original source file.
                printer = (Printer)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(ConversionHost.Helpers.DecodeString(null, 152708380, 0))));
                Console.WriteLine(ConversionHost.Helpers.DecodeStringFromAlt(4, 'Ã', 538205171));
                PrintPdfWithPrintJob(sourceFile);
            }
        }

        /// <summary>
        /// Print a Microsoft Excel workbook using the ExcelPrintJob interface.
        /// </summary>
        ///
        /// <param name="sourceFile">The source file.</param>
        ///
        private static void PrintExcelToPdf(FileInfo sourceFile)
        {
            IPrintJob printJob;
            string outputFileName;

            if (IncludeSubfolders)
                WriteMessage(MessageTypes.INFORMATION, ConversionHost.Helpers.Helpers2.DecodeString(250980331, '\u009E', null, 3), ConversionHost.Helpers.Helpers2.DecodeString(250978845, 'K', null, 4), ConversionHost.Helpers.Helpers2.DecodeString(250978841, 'E', null, 0));

            // Unlike the Word path, no printer is created here, so printer must already hold a
            // live instance, such as one left by an earlier Word conversion or fallback.
            printJob = printer.ExcelPrintJob;
            printer.LicenseKey = licenseKey;
            if (UsePdfA)
                (printJob as ExcelPrintJob).PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;

            // PDF/X-1a takes precedence; PDF/X-3 is used only when UsePdfX1a is false.
            if (UsePdfX1a)
            {
                ((ExcelPrintJob)printJob).PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
            }
            else if (UsePdfX3)
                (printJob as ExcelPrintJob).PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;

            ((ExcelPrintJob)printJob).PrintAllSheets = IsDebug;
            // Every Excel option goes through an ExcelPrintJob cast; page height, page width,
            // bookmarks, hyperlinks and markups are not set anywhere in this method.
            if (DocumentPassword != null) (printJob as ExcelPrintJob).DocumentPassword = DocumentPassword;
            if (PaperOrientationSet)
                (printJob as ExcelPrintJob).PaperOrientation = paperOrientation;

            // There is no PaperSizeIndex step for Excel, so only an explicit PaperSize changes the
            // paper size.
            if (PaperSizeSet)
                (printJob as ExcelPrintJob).PaperSize = PaperSize;

            if (MarginBottom != -1)
                (printJob as ExcelPrintJob).MarginBottom = MarginBottom;

            if (MarginTop != -1)
                (printJob as ExcelPrintJob).MarginTop = MarginTop;

            if (MarginLeft != -1)
                (printJob as ExcelPrintJob).MarginLeft = MarginLeft;

            if (MarginRight != -1)
                (printJob as ExcelPrintJob).MarginRight = MarginRight;

            outputFileName = GetOutputFileName(sourceFile);

            try
            {
                // Here the shared settings are applied inside the try, so a COMException raised
                // while applying them also leads to the fallback, unlike the Word path.
                ApplyPrintJobSettings(printJob as PrintJob);

                // These conformance settings repeat the ones made before the try block, after
                // ApplyPrintJobSettings has run, so they take effect even if that call overwrote
                // them. Unlike the earlier block, the chain is exclusive: when UsePdfA is
                // set, no PDF/X level is applied here.
                if (UsePdfA)
                    (printJob as ExcelPrintJob).PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
                else if (UsePdfX1a)
                    (printJob as ExcelPrintJob).PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
                else if (UsePdfX3)
                    (printJob as ExcelPrintJob).PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;

                // Print the document using the provided printer.
                (printJob as ExcelPrintJob).PrintOut(ConversionHost.Helpers.Helpers2.GetFullName<FileSystemInfo>(sourceFile, '¹', 144), outputFileName);

                // Linearize the transformed output PDF.
                if (LinearizeOutput)
                {
                    ConversionHost.Helpers.DeleteFileOrLog<string>(ConversionHost.Helpers.Helpers2.DecodeString(250979946, '\u0094', null, 2), 981, 'ρ');
                    // Same in-place linearization as the Word path: input and output are the one
                    // file, and the shared pdfProcessor must exist.
                    pdfProcessor.Linearize(outputFileName, outputFileName, null);
                }

                if (IncludeSubfolders)
                    ConversionHost.Helpers.DeleteFileOrLog<string>(ConversionHost.Helpers.Helpers2.DecodeString(250979847, '\u0007', null, 5), 500, 'Ǡ');
            }
            catch (COMException)
            {
                // A new printer replaces the shared one before the retry, so the fallback and any
                // later Excel conversion use this fresh instance rather than the one whose job
                // failed.
                printer = (Printer)ConversionHost.Helpers.Helpers2.CreateInstance<Type>(ConversionHost.Helpers.GetTypeFromClsid(new Guid(ConversionHost.Helpers.DecodeString(null, 152708381, 1)), 'Ž', 264), 221, '\u0092');
                Console.WriteLine(ConversionHost.Helpers.Helpers2.DecodeString(250980345, 'ø', null, 7));
                PrintPdfWithPrintJob(sourceFile);
            }
        }
    }
}
