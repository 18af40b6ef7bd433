/*
 * Converts a file to PDF through the easyPDF printer's Visio print job, and turns option strings
 * into the printer's enum settings. PrintVisioToPdf reads static class state: the license key, the
 * conformance flags, dpiY, LinearizeOutput and IncludeSubfolders. Each Parse method compares its
 * argument, ignoring case, with the member names of one enum. On a match it stores that value in a
 * static field and sets one flag. If a COM call fails during conversion, a new printer is created
 * and the file is converted again through PrintPdfWithPrintJob.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;

using BCL.easyPDF7.Interop.EasyPDFPrinter;
using BCL.easyPDF7.Interop.EasyPDFProcessor;

namespace PdfPrinting
{
    sealed partial class LicenseChecker
    {
        /// <summary>
        /// The shared printer's license key is set here on every call, so a key changed between
        /// calls takes effect on the next job. The output path comes from GetOutputFileName, and
        /// the same path is the target of both the print and the linearize step.
        /// </summary>
        private static void PrintVisioToPdf(FileInfo file)
        {
            object printJob = null;

            // The status message is written only when IncludeSubfolders is true; otherwise nothing
            // is reported before printing.
            switch (IncludeSubfolders)
            {
                case true: WriteMessage(MessageTypes.INFORMATION, string.Concat(Resources.PdfXPrintJob, Resources.OpenColonOpen), Resources.AwaitPrintJobComplete, Resources.PDFGenerationProcessWillBeRunAndDestroyedOnceItHasCompleted); break;
                default: break;
            }

            printJob = printer.VisioPrintJob;
            printer.LicenseKey = licenseKey;

            // Only one conformance standard is applied. The first true flag wins, in the order
            // UsePdfA (PDF/A-1b), UsePdfX1a (PDF/X-1a), then UsePdfX3 (PDF/X-3).
            if (UsePdfA)
            {
                ((VisioPrintJob)printJob).PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
            }
            else if (UsePdfX1a)
            {
                ((VisioPrintJob)printJob).PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
            }
            else if (UsePdfX3)
            {
                ((VisioPrintJob)printJob).PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;
            }

            string outputName = GetOutputFileName(file);

            try
            {
                // dpiY equal to -1 leaves the job's PrintScale as the printer gives it. Any other
                // value, for example 150, is assigned to PrintScale as is.
                switch (dpiY == -1)
                {
                    case true: break;
                    default: ((VisioPrintJob)printJob).PrintScale = dpiY; break;
                }

                // The cast to PrintJob lets the shared settings code apply the common options to
                // this Visio job before it is printed.
                ApplyPrintJobSettings((PrintJob)printJob);

                // The conformance choice is applied again after ApplyPrintJobSettings and before PrintOut, with
                // the same precedence as above. This makes it the setting in force when the file
                // is written.
                if (UsePdfA)
                {
                    ((VisioPrintJob)printJob).PDFSetting.StandardPdfAConformance = prnPdfAConformance.PRN_PDFA_CONFORM_1B_TC1;
                }
                else if (UsePdfX1a)
                {
                    ((VisioPrintJob)printJob).PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_1A;
                }
                else if (UsePdfX3)
                {
                    ((VisioPrintJob)printJob).PDFSetting.StandardPdfXConformance = prnPdfXConformance.PRN_PDFX_CONFORM_3;
                }

                ((VisioPrintJob)printJob).PrintOut(file.FullName, outputName);

                if (LinearizeOutput)
                {
                    // Before linearizing, DeleteFileOrLog is called on a path produced by
                    // Helpers2.DecodeString. Judging by the method name, a failed delete is logged
                    // rather than thrown.
                    ConversionHost.Helpers.DeleteFileOrLog(ConversionHost.Helpers.Helpers2.DecodeString(250979945, '3', null, 1), 318, 'Ī');
                    // The same path is passed as input and output, so the printed PDF is replaced
                    // in place by its linearized form.
                    pdfProcessor.Linearize(outputName, outputName, null);
                }

                if (IncludeSubfolders)
                {
                    // The same delete-or-log step runs after a successful print when
                    // IncludeSubfolders is true, on a different decoded path.
                    ConversionHost.Helpers.DeleteFileOrLog(ConversionHost.Helpers.Helpers2.DecodeString(250979843, '}', null, 1), 543, 'ȋ');
                }
            }
            catch (COMException)
            {
                // Any COM failure inside the try swaps in a fresh printer instance and reruns the
                // conversion through PrintPdfWithPrintJob. The failed printer object is no longer
                // referenced after this.
                printer = new PrinterClass();
                // The license-key message is printed for any COMException caught here, whatever
                // call raised it.
                Console.WriteLine(Resources.NotAValidLicenseKey);
                PrintPdfWithPrintJob(file);
            }
        }

        /// <summary>
        /// Scans the public fields of prnPaperOrientation on a default instance. Each field value's
        /// ToString, the member name for enum constants, is compared with curArg, ignoring case.
        /// For example, an argument spelled like a member name in lower case still matches.
        /// </summary>
        private static void ParsePaperOrientation(string curArg)
        {
            Type orientationType = typeof(prnPaperOrientation);
            Object orientationTarget = Activator.CreateInstance(orientationType);
            FieldInfo[] orientationFields = orientationType.GetFields();
            for (int f = 0; f < orientationFields.Length; f++)
            {
                Object value = orientationFields[f].GetValue(orientationTarget);
                // String.Compare with ignoreCase true returns 0 only for an equal name. A null
                // curArg compares as less than any name, so it matches nothing.
                if (String.Compare(curArg, value.ToString(), true) == 0)
                {
                    paperOrientation = (prnPaperOrientation)value;
                    PaperOrientationSet = true;
                    // The scan stops at the first match. When nothing matches, paperOrientation
                    // and PaperOrientationSet keep their earlier values.
                    break;
                }
            }
        }

        /// <summary>
        /// Same name lookup over prnMsoPaperSize. A match sets PaperSize and PaperSizeSet; no match
        /// changes neither.
        /// </summary>
        private static void ParsePaperSize(string curArg)
        {
            Type pageType = typeof(prnMsoPaperSize);
            Object pageTarget = Activator.CreateInstance(pageType);
            FieldInfo[] pageFields = pageType.GetFields();

            for (int f = 0; f < pageFields.Length; f++)
            {
                Object value = pageFields[f].GetValue(pageTarget);
                if (String.Compare(curArg, value.ToString(), true) == 0)
                {
                    PaperSize = (prnMsoPaperSize)value;
                    PaperSizeSet = true;
                    break;
                }
            }            
        }

        /// <summary>
        /// Same name lookup over prnPpColorType, setting colorType and colorTypeSet on a match.
        /// </summary>
        private static void ParseColorType(string curArg)
        {
            Type colorEnumType = typeof(prnPpColorType);
            Object colorTarget = Activator.CreateInstance(colorEnumType);
            FieldInfo[] colorFields = colorEnumType.GetFields();

            for (int f = 0; f < colorFields.Length; f++)
            {
                Object value = colorFields[f].GetValue(colorTarget);
                if (String.Compare(curArg, value.ToString(), true) == 0)
                {
                    colorType = (prnPpColorType)value;
                    colorTypeSet = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Same name lookup over prnImageCompression. A match sets imageCompression and also sets
        /// embedFonts to true.
        /// </summary>
        private static void ParseImageCompression(string curArg)
        {
            Type compressionType = typeof(prnImageCompression);
            Object compressionTarget = Activator.CreateInstance(compressionType);
            FieldInfo[] compressionFields = compressionType.GetFields();

            for (int f = 0; f < compressionFields.Length; f++)
            {
                Object value = compressionFields[f].GetValue(compressionTarget);
                if (String.Compare(curArg, value.ToString(), true) == 0)
                {
                    imageCompression = (prnImageCompression)value;
                    embedFonts = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Same name lookup over prnFontEmbedding, setting fontEmbedding and fontEmbeddingSet on a
        /// match.
        /// </summary>
        private static void ParseFontEmbedding(string curArg)
        {
            Type embedType = typeof(prnFontEmbedding);
            Object embedTarget = Activator.CreateInstance(embedType);
            FieldInfo[] embedFields = embedType.GetFields();

            for (int f = 0; f < embedFields.Length; f++)
            {
                Object value = embedFields[f].GetValue(embedTarget);
                if (String.Compare(curArg, value.ToString(), true) == 0)
                {
                    fontEmbedding = (prnFontEmbedding)value;
                    fontEmbeddingSet = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Same name lookup over prnFontSubstitution. A match sets fontSubstitution and sets
        /// IsEmbedded to true; no match leaves both unchanged.
        /// </summary>
        private static void ParseFontSubstitution(string curArg)
        {
            Type sustituteType = typeof(prnFontSubstitution);
            Object sustituteTarget = Activator.CreateInstance(sustituteType);
            FieldInfo[] sustituteFields = sustituteType.GetFields();

            for (int f = 0; f < sustituteFields.Length; f++)
            {
                Object value = sustituteFields[f].GetValue(sustituteTarget);
                if (String.Compare(curArg, value.ToString(), true) == 0)
                {
                    fontSubstitution = (prnFontSubstitution)value;
                    IsEmbedded = true;
                    break;
                }
            }
        }
    }
}
