/*
 * Handles output for the PDF conversion tool. It stamps a line of text onto every page of an
 * existing PDF, reports conversion errors and then ends the process, writes formatted console
 * messages, and builds output folder paths. WriteMessage is the shared sink for messages. Some
 * message types end the process, so a caller never regains control after a fatal message. The
 * methods share static settings such as IsVerbose, InputFiles, OutputPath, OutputFolder,
 * ShowBanner and CurrentPath.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace PdfPrinting
{
    internal sealed partial class LicenseChecker
    {
        #region Methods
        /// <summary>
        /// Replaces the given PDF with a copy that has text drawn on every page. The copy is
        /// written under the temp path, copied back over the original, and then removed with its
        /// folder. Any exception is only printed, so the original may stay unchanged.
        /// </summary>
        internal static void StampPdfFile(string filename)
        {

            try
            {
                // Path.Combine treats ".pdf" as its own segment, so the result is a file named
                // ".pdf" inside a new GUID-named folder, e.g. Temp\<guid>\.pdf, which is why the
                // parent folder is created next.
                string newFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), ".pdf");
                if (!Directory.Exists(Path.GetDirectoryName(newFile)))
                    Directory.CreateDirectory(Path.GetDirectoryName(newFile));
                using (FileStream newFileStream = new FileStream(newFile, FileMode.Create))
                {
                    PdfReader reader = new PdfReader(filename);
                    PdfStamper stamper = new PdfStamper(reader, newFileStream);

                    // iText numbers pages from 1, so the loop runs from 1 to NumberOfPages
                    // inclusive.
                    for (int i = 1; i <= reader.NumberOfPages; i++)
                    {
                        PdfContentByte pg = stamper.GetOverContent(i);
                        // Text goes on the over-content layer at (20, 20) from the page's
                        // lower-left corner, in 30-point Courier with no rotation.
                        ColumnText.ShowTextAligned(pg, Element.ALIGN_LEFT, new Phrase("c" + "C**PDF/A Demo, www.qualaRix.com**", FontFactory.GetFont(BaseFont.COURIER, 30f)), 20, 20, 0);
                    }
                    // Closing the stamper before the reader writes the stamped document into the
                    // stream; the temp file is complete only after this and the end of the using
                    // block.
                    stamper.Close();
                    reader.Close();
                }

                // The copy runs after the using block has closed the temp stream, and overwrite is
                // true so the original file is replaced.
                File.Copy(newFile, filename, true);
                File.Delete(newFile);
                // A non-recursive delete succeeds here because the folder is empty once its single
                // file is gone.
                Directory.Delete(Path.GetDirectoryName(newFile));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Checks the print job for standard input/output errors and writes a more descriptive conversion result message
        /// </summary>
        /// <param name="ex">The COMException object that was caught.</param>
        /// <param name="job">Reference to the current print job</param>
        /// <param name="file">File object for the current file being processed.</param>
        private static void HandleConversionError(COMException ex, BCL.easyPDF7.Interop.EasyPDFPrinter.PrintJob job, FileInfo file)
        {

            // The exception text is always written first. Every path through this method ends with
            // exit code 1.
            WriteMessage(MessageTypes.CONVERSION_ERROR, ex.Message, file.FullName, MessageMetadata.EASYPDF_ERROR);

            // A failed conversion also gets the general conversion-failed message.
            if (ex.ErrorCode == (int)BCL.easyPDF7.Interop.EasyPDFPrinter.prnResult.PRN_R_CONVERSION_FAILED)
            {
                WriteMessage(MessageTypes.CONVERSION_ERROR, MessageMetadata.TOPDF_CONVERSIONFAILED, file.FullName, MessageMetadata.EASYPDF_ERROR);
            }
            if (job == null)
            {
                WriteMessage(MessageTypes.CONVERSION_ERROR, MessageMetadata.TOPDF_CONVERSIONFAILED, file.FullName, MessageMetadata.EASYPDF_ERROR);

            }
            else
            {
                WriteMessage(MessageTypes.CONVERSION_ERROR, job.ConversionResultMessage, file.FullName, MessageMetadata.EASYPDF_ERROR);


                BCL.easyPDF7.Interop.EasyPDFPrinter.prnConversionResult convResult = job.ConversionResult;

                // The printer's message is written only when the conversion did not succeed.
                if (convResult != BCL.easyPDF7.Interop.EasyPDFPrinter.prnConversionResult.PRN_CR_SUCCESS)
                {
                    WriteMessage(MessageTypes.CONVERSION_ERROR, job.PrinterResultMessage, file.FullName, MessageMetadata.EASYPDF_ERROR);
                }
            }

            // In verbose mode the process waits for Enter so the messages stay visible before
            // exiting.
            Console.Write(MessageMetadata.TOPDF_ERRORQUIT);
            if (IsVerbose)
            {
                Console.WriteLine("Press Enter to exit");
                Console.ReadLine();
            }

            Environment.Exit(1);

        }

        /// <summary>
        /// Write a standardized message to the application's standard output stream
        /// </summary>
        /// <param name="MessageType">The MessageTypes enum value describing what type of message this is.</param>
        /// <param name="MessageText">The primary text body of the message being written.</param>
        /// <param name="MessageObject">Additional context detailing what topic or object this message regards.</param>
        /// <param name="MessageID">A unique identifier string differentiating this message from all others.</param>
        private static void WriteMessage(MessageTypes MessageType, string MessageText, string MessageObject, string MessageID)
        {
            // Any object other than the status marker is quoted, e.g. C:\a.doc becomes 'C:\a.doc'.
            if (MessageObject != MessageMetadata.MESSAGEOBJ_STATUS)
                MessageObject = "'" + MessageObject + "'";

            // Banners skip the formatted line and are written raw below; other types print "TYPE :
            // text<tab>object<tab>ID<tab>id" followed by a blank line.
            if (MessageType != MessageTypes.BANNER)
                Console.WriteLine("{0} : {1}\t{2}\tID\t{3}\r\n", MessageType.ToString(), MessageText, MessageObject, MessageID, LogFooter, LogHeader);

            switch (MessageType)
            {
                case MessageTypes.ERROR:
                    // An ERROR ends the process with code 1000 unless verbose mode is on and more
                    // than one input file was given, in which case processing continues.
                    if (!IsVerbose || InputFiles.GetLength(0) <= 1)
                        Environment.Exit(1000);
                    break;
                case MessageTypes.FATAL_ERROR:
                    // A FATAL_ERROR always exits with code 1, so neither the break nor any code
                    // after the caller's call runs.
                    Environment.Exit(1);
                    break;
                case MessageTypes.BANNER:
                    Console.Write(MessageText);
                    break;
            }
        }

        private static string GetOutputFileName(FileInfo file)
        {
            // Builds and checks the output folder path for a file. With OutputPath "out",
            // OutputFolder "C:\res" and file "a.pdf", the result is "C:\res\out\a.pdf\a.pdf";
            // without OutputPath it is "C:\res\a.pdf\".
            string msg = "";
            string path = OutputPath;
            if (OutputPath != null)
            {
                path = OutputPath + "\\" + Path.GetFileName(file.FullName);
                path = path + "\\" + Path.GetFileName(file.FullName);
                msg = OutputFolder + "\\" + path;
            }
            else
            {
                msg = OutputFolder + "\\" + Path.GetFileName(file.FullName) + "\\";
            }

            // If the folder already exists and no banner is shown, a fatal error ends the process.
            // Otherwise an information line is printed, but only when CurrentPath differs from
            // OutputFolder.
            if (ShowBanner || !Directory.Exists(msg))
            {
                if (CurrentPath != OutputFolder)
                    WriteMessage(MessageTypes.INFORMATION, "Output folder: " + msg, MessageMetadata.MESSAGEOBJ_STATUS, MessageMetadata.EASYPDF_CONV);
            }
            else
            {
                WriteMessage(MessageTypes.FATAL_ERROR, "Output folder '" + msg + "' already exists", MessageMetadata.MESSAGEOBJ_STATUS, MessageMetadata.EASYPDF_ERROR);
            }
            return msg;
        }

        private static string ResolveOutputName(FileInfo file, bool Batch)
        {
            // Uses the same path rules as GetOutputFileName; here the Batch argument, not a
            // CurrentPath comparison, decides whether the information line is printed.
            string msg = "";
            string path = OutputPath;
            if (OutputPath != null)
            {
                path = OutputPath + "\\" + Path.GetFileName(file.FullName);
                path = path + "\\" + Path.GetFileName(file.FullName);
                msg = OutputFolder + "\\" + path;
            }
            else
            {
                msg = OutputFolder + "\\" + Path.GetFileName(file.FullName) + "\\";
            }

            if (ShowBanner || !Directory.Exists(msg))
            {
                if (Batch)
                    WriteMessage(MessageTypes.INFORMATION, "Output folder: " + msg, MessageMetadata.MESSAGEOBJ_STATUS, MessageMetadata.EASYPDF_CONV);
            }
            else
            {
                WriteMessage(MessageTypes.FATAL_ERROR, "Output folder '" + msg + "' already exists", MessageMetadata.MESSAGEOBJ_STATUS, MessageMetadata.EASYPDF_ERROR);
            }
            return msg;
        }
        #endregion
    }
}
