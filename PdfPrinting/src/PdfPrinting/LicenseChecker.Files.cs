/*
 * Turns every file matched in an input directory into an output document. ProcessDirectory finds
 * the files and hands each one to ProcessFile. ProcessFile copies the file into the working folder
 * CurrentPath, picks a converter from the lowercased file name, then copies the converter's result
 * to the file's final name. While the converter runs, OutputFolder is switched to CurrentPath and
 * afterwards set back. PrintFile is the converter for names in pdfExtensions: it copies the file
 * to its output name and stamps it. The static fields read here are shared by every file of the
 * run.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using BCL.easyPDF7.Interop.EasyPDFPrinter;
using Helpers = PdfPrinting.ConversionHost.Helpers;
using Helpers2 = PdfPrinting.ConversionHost.Helpers.Helpers2;
using DocumentOperations = PdfPrinting.ConversionHost.Helpers.DocumentOperations;
using PdfaTools;

namespace PdfPrinting
{
    internal sealed partial class LicenseChecker
    {
        /// <summary>
        /// Collects the input files of the input directory and processes each of them.
        /// </summary>
        private static void ProcessDirectory()
        {
            // A null inputDirectory and one equal to the decoded value are both reported as an
            // error.
            if (ConversionHost.TextEquals<string, string>(inputDirectory, Helpers2.DecodeString(250978847, 'K', null, 6), '±', 232) || inputDirectory == null)
            {
                WriteMessage(MessageTypes.ERROR, Helpers2.DecodeString(250978588, '\u0018', null, 8), Helpers2.DecodeString(250978846, '\u008E', null, 7), Helpers2.DecodeString(250978842, '¨', null, 3));
                Helpers.ExitProcess(1, 613, 588);
            }

            // The folder and the search pattern both come from the same inputDirectory value.
            string directoryPath = DocumentOperations.GetDirectory<string>(inputDirectory, 253, 217);
            string searchPattern = Helpers.FormatFileName<string>(inputDirectory, 'ȋ', 'Ȃ');

            // When the folder part equals the decoded value, another decoded value is used in its
            // place before the DirectoryInfo is built.
            if (ConversionHost.TextEquals<string, string>(directoryPath, Helpers2.DecodeString(250978842, '$', null, 3), 'ˀ', 665))
            {
                directoryPath = Helpers.DecodeStringFromAlt(6, '÷', 538204649);
            }

            DirectoryInfo directory = new DirectoryInfo(directoryPath);

            if (!Helpers.PathExists<FileSystemInfo>(directory, 'Ķ', 348))
            {
                WriteMessage(MessageTypes.FATAL_ERROR, Helpers.DecodeStringFromAlt(4, 'Í', 538204655), directoryPath, Helpers2.DecodeString(250978844, 'ÿ', null, 5));
                Helpers.ExitProcess(1, 572, 533);
            }

            // OutputFolder is filled from the input folder only when nothing has set it yet, so a
            // value set earlier is kept.
            if (OutputFolder == null)
            {
                OutputFolder = Helpers2.GetFullName<FileSystemInfo>(directory, 'ɲ', 603);
            }

            // The matches are stored in the shared InputFiles field and are also looped over
            // below.
            InputFiles = Helpers2.FindFiles<string, DirectoryInfo>(directory, searchPattern, 884, 792);

            // An empty match is reported as fatal and exits with code 1.
            if (ConversionHost.GetArrayLength<Array>(InputFiles, 0, '̺', 816) == 0)
            {
                WriteMessage(MessageTypes.FATAL_ERROR, Helpers.DecodeStringFromAlt(0, '¨', 538204620), Helpers2.DecodeString(250978843, 'g', null, 2), Helpers2.DecodeString(250978847, '¢', null, 6));
                Helpers.ExitProcess(1, 628, 605);
            }

            FileInfo[] files = InputFiles;
            // Files are handled one at a time in array order. A file whose copy or final copy
            // fails only logs a message, and the loop goes on. A failed PDF/A run calls
            // Environment.Exit, which ends the process and skips all files still waiting.
            for (int i = 0; i < files.Length; i++)
            {
                ProcessFile(files[i]);
            }
        }

        /// <summary>
        /// Copies the file into the working folder and converts it according to its type.
        /// </summary>
        /// <param name="file">The file to process.</param>
        private static void ProcessFile(FileInfo file)
        {
            try
            {
                // The input is copied into the working folder with overwrite, so a file of the
                // same name from an earlier run is replaced. A failed copy is reported and the
                // file is skipped.
                Helpers.CopyFile<string, string>(Helpers2.GetFullName<FileSystemInfo>(file, 'è', 193), DocumentHelpers.CombinePaths<string, string>(CurrentPath, Helpers2.GetPathPart<FileSystemInfo>(file, '̽', 878), 218, 187), true, 505, 'Ƶ');
            }
            catch (Exception ex)
            {
                WriteMessage(MessageTypes.ERROR, ConversionHost.ConcatText<string, string>(Helpers.DecodeString(null, 152708746, 0), Helpers.GetExceptionMessage<Exception>(ex, 825, 772), 836, 844), Helpers2.DecodeString(250978833, '\u0080', null, 8), Helpers2.DecodeString(250978844, '2', null, 5));
                return;
            }

            // This path must be built the same way as the copy target above, or the converters
            // would open a file that was never written.
            FileInfo workingFile = new FileInfo(DocumentHelpers.CombinePaths<string, string>(CurrentPath, Helpers2.GetPathPart<FileSystemInfo>(file, 'ơ', 498), 250, 155));

            // OutputFolder is pointed at the working folder while the converter runs, so the
            // converters write their result next to the working copy; it is restored after the
            // type dispatch, and on its early returns.
            string previousOutputFolder = OutputFolder;
            OutputFolder = CurrentPath;
            WriteMessage(MessageTypes.PROCESSING, Helpers.DecodeStringFromAlt(3, 'l', 538204625), Helpers2.GetFullName<FileSystemInfo>(workingFile, 'l', 69), Helpers2.DecodeString(250978843, 'U', null, 2));

            // The output name is computed after OutputFolder points at CurrentPath, so it is
            // derived under the working-folder setting. The same name is later post-processed and
            // copied to the target.
            string outputFileName = GetOutputFileName(workingFile);
            // Extension matching below uses this lowercased name. The two first branches test the
            // inputFileName field instead.
            string fileName = ConversionHost.ToLowerText<string>(Helpers2.GetPathPart<FileSystemInfo>(workingFile, 'Ǉ', 403), 727, 'ʩ');

            // These first two branches depend on the inputFileName field, not on the current file.
            // When one matches, every file gets the TIFF or text path, whatever its extension.
            if (ConversionHost.TextEquals<string, string>(inputFileName, Helpers.DecodeString(null, 152708802, 5), 'ȯ', 630))
            {
                WriteMessage(MessageTypes.INFORMATION, Helpers.DecodeString(null, 152708665, 2), Helpers2.GetFullName<FileSystemInfo>(workingFile, 'C', 106), Helpers2.DecodeString(250978833, '\t', null, 8));
                ConvertDocumentToTiff(workingFile);
            }
            else if (ConversionHost.TextEquals<string, string>(inputFileName, Helpers.DecodeStringFromAlt(1, '~', 538204586), 'ͼ', 805))
            {
                WriteMessage(MessageTypes.INFORMATION, Helpers.DecodeStringFromAlt(6, '\u0002', 538204607), Helpers2.GetFullName<FileSystemInfo>(workingFile, '̃', 810), Helpers2.DecodeString(250978841, '\u00A0', null, 0));
                ExtractDocumentText(workingFile);
            }
            else if (ConversionHost.TextEquals<string, string>(fileName, Helpers2.DecodeString(250978846, '\u0098', null, 7), 'Ý', 132))
            {
                WriteMessage(MessageTypes.INFORMATION, Helpers2.DecodeString(250980093, 'î', null, 0), Helpers2.GetFullName<FileSystemInfo>(workingFile, '͖', 895), Helpers2.DecodeString(250978846, 'K', null, 7));
                OutputFolder = previousOutputFolder;
                return;
            }
            else if (ConversionHost.IndexOfText<string, string>(rejectedExtensions, fileName, 'ȸ', 563) >= 0)
            {
                WriteMessage(MessageTypes.ERROR, Helpers.DecodeStringFromAlt(4, 'Ì', 538204551), Helpers2.GetFullName<FileSystemInfo>(workingFile, 'έ', 900), Helpers2.DecodeString(250978845, 'Í', null, 4));
                OutputFolder = previousOutputFolder;
                return;
            }
            else if (ConversionHost.IndexOfText<string, string>(openOfficeExtensions, fileName, 'Č', 263) >= 0)
            {
                PrintFileFromOpenOffice(workingFile);
            }
            else if (ConversionHost.IndexOfText<string, string>(wordExtensions, fileName, 'Ƞ', 555) >= 0)
            {
                PrintWordToPdf(workingFile);
            }
            else if (ConversionHost.IndexOfText<string, string>(moreWordExtensions, fileName, 'Ë', 192) >= 0)
            {
                PrintWordToPdf(workingFile);
            }
            else if (ConversionHost.IndexOfText<string, string>(excelExtensions, fileName, 'τ', 975) >= 0)
            {
                PrintExcelToPdf(workingFile);
            }
            else if (ConversionHost.IndexOfText<string, string>(powerPointExtensions, fileName, 'ϲ', 1017) >= 0)
            {
                ExportPowerPointToPdf(workingFile);
            }
            else if (ConversionHost.IndexOfText<string, string>(extendedPrintExtensions, fileName, '\u001F', 20) >= 0)
            {
                PrintOfficeExtendedPrint(workingFile);
            }
            else if (ConversionHost.IndexOfText<string, string>(nativePdfExtensions, fileName, '̯', 804) >= 0)
            {
                PrintOfficeNativePdf(workingFile);
            }
            else if (ConversionHost.IndexOfText<string, string>(printJobExtensions, fileName, 'ɀ', 587) >= 0)
            {
                PrintPdfWithPrintJob(workingFile);
            }
            else if (ConversionHost.IndexOfText<string, string>(visioExtensions, fileName, '´', 191) >= 0)
            {
                PrintVisioToPdf(workingFile);
            }
            else if (ConversionHost.IndexOfText<string, string>(ieExtensions, fileName, 'Â', 201) >= 0)
            {
                ExportIEToPdf(workingFile);
            }
            else if (ConversionHost.IndexOfText<string, string>(ieExtendedExtensions, fileName, '\u007F', 116) >= 0)
            {
                PrintFileExtended(workingFile);
            }
            else if (ConversionHost.IndexOfText<string, string>(outlookExtensions, fileName, 'ϭ', 998) >= 0)
            {
                PrintFileFromOutlook(workingFile);
            }
            else if (DocumentHelpers.TextMatches<string, string>(ConversionHost.ToLowerText<string>(fileName, 698, '˄'), Helpers2.DecodeString(250980048, 'U', null, 4), 'Ϥ', 'ύ'))
            {
                PrintImagePdf(workingFile);
            }
            else if (ConversionHost.IndexOfText<string, string>(pdfExtensions, fileName, 'ɦ', 621) >= 0)
            {
                PrintFile(workingFile);
            }
            else
            {
                // Any name that no list matches falls back to PrintPdfWithPrintJob, the same
                // converter as printJobExtensions.
                WriteMessage(MessageTypes.INFORMATION, Helpers.DecodeString(null, 152708635, 7), Helpers2.DecodeString(250978842, '\u0018', null, 3), Helpers2.DecodeString(250978843, '\r', null, 2));
                PrintPdfWithPrintJob(workingFile);
            }

            // The two early returns above restore OutputFolder themselves, so a skipped or
            // rejected file leaves the real output folder for the following files.
            OutputFolder = previousOutputFolder;
            // The target is resolved from the original input file, not from the working copy.
            string targetFileName = ResolveOutputName(file, true);

            if (replaceOutputWithCopy)
            {
                ExternalTool.ReplaceFileCopy(outputFileName);
            }

            if (UsePdfA)
            {
                // PdfaConverter is given the same outputFileName that the converter and the
                // optional copy step worked on.
                PdfaConverter converter = new PdfaConverter(outputFileName, pdfaPart);
                if (!converter.Run())
                {
                    // Exit code 1001 ends the whole process at once. The final copy for this file
                    // and all remaining files are skipped.
                    Environment.Exit(1001);
                }
            }

            try
            {
                // Overwrite is on, so an existing target of the same name is replaced. A failure
                // is logged and not rethrown.
                File.Copy(outputFileName, targetFileName, true);
            }
            catch (Exception ex)
            {
                WriteMessage(MessageTypes.ERROR, Helpers.DecodeString(null, 152708613, 5) + ex.Message, Helpers2.DecodeString(250978843, '\\', null, 2), Helpers2.DecodeString(250978833, '<', null, 8));
            }
        }

        /// <summary>
        /// Copies the file to its output name and stamps it.
        /// </summary>
        /// <param name="file">The file to print.</param>
        private static void PrintFile(FileInfo file)
        {
            // The print job is read before any work so the COMException handler can pass it on.
            // The as cast yields null if it is not a PrintJob.
            object printJob = printer.PrintJob;
            // The license key is assigned to the printer on every call, before any copying or
            // stamping.
            printer.LicenseKey = licenseKey;
            string outputFileName = GetOutputFileName(file);

            try
            {
                // With IncludeSubfolders set, the file is neither copied nor stamped; only a
                // message is written.
                if (!IncludeSubfolders)
                {
                    // The copy is skipped when the source already sits at the output path, so a
                    // file is never copied onto itself.
                    if (Helpers.IsNotEqual<string, string>(Helpers2.GetFullName<FileSystemInfo>(file, '6', 31), outputFileName, 'Ɣ', 414))
                    {
                        Helpers.CopyFile<string, string>(Helpers2.GetFullName<FileSystemInfo>(file, 'Θ', 945), outputFileName, true, 281, 'ŕ');
                    }

                    // Stamping is skipped once exitRequested is set, even if the copy above has
                    // already been made.
                    if (!exitRequested)
                    {
                        StampPdfFile(outputFileName);
                    }
                }
                else
                {
                    WriteMessage(MessageTypes.INFORMATION, Helpers.DecodeString(null, 152707512, 1), Helpers2.DecodeString(250978846, '\u0018', null, 7), Helpers2.DecodeString(250978844, '\u008D', null, 5));
                }
            }
            catch (COMException ex)
            {
                HandleConversionError(ex, printJob as PrintJob, file);
                Console.WriteLine(Helpers.DecodeString(null, 152707492, 6));
            }
        }
    }
}
