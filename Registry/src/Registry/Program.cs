using System;
using System.IO;
using iTextSharp.text.xml.xmp;
using CommandLine.Utility;
using System.Diagnostics;

namespace Registry
{
    internal sealed partial class Program
    {
        //  Program information
        private static String CompanyName = "Zalvetor, Inc.";
        private static String Version = StringTable.DecodeString(typeof(Arguments), 643509355, 0);

        //  Variable to hold the data in the source file
        private static String SourceData;

        private static String XmpName;

        private static String XmpValue;

        //  Variable to hold the complete path of the source file
        private static String SourcePath;

        //  Variable to hold the data in the Destination file
        private static String DestData;

        private static bool LogToFile;

        //  Variable to hold verbose ouput
        private static bool Verbose;

        private static SettingsRegistry Settings;

        private static String XmpData;

        private static XmpWriter Writer;

        private static MemoryStream XmpStream;

        private static String OutputPath;

        //  Variable to hold the command line arguments file
        private static Arguments CommandLine;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            //  Get the command line arguments
            CommandLine = new Arguments(args);
            Settings = new SettingsRegistry();
            // Any exception thrown below prints only its message, adds the stack trace under
            // VERBOSE, and exits with code 1.
            try
            {
                //  Check if the SOURCEPATH command line argument was specified
                //  and if so set the SourceData variable the source path data
                if (CommandLine["SOURCEPATH"] != null)
                    SourceData = CommandLine["SOURCEPATH"];

                if (CommandLine[StringTable.DecodeString(typeof(MessageCatalog), 643510248, 6)] != null)
                    XmpName = CommandLine[StringTable.DecodeString(typeof(SettingsRegistry), 643510255, 1)];

                if (CommandLine[StringTable.DecodeString(typeof(SettingsRegistry), 643510164, 3)] != null)
                    XmpValue = CommandLine[StringTable.DecodeString(typeof(StringTable), 643510160, 7)];

                //  Check if the destination path command line argument was specified
                //  and if so set the destination path data
                if (CommandLine["DESTPATH"] != null)
                    DestData = CommandLine["DESTPATH"];

                //  Check if the verbose command line argument was specified
                //  and if so set the Verbose variable to true
                if (CommandLine["VERBOSE"] != null)
                    Verbose = true;

                if (CommandLine[StringTable.DecodeString(typeof(Arguments), 643510154, 0)] != null)
                    OutputPath = CommandLine[StringTable.DecodeString(typeof(SettingsRegistry), 643510159, 5)];

                // Check if the required command line arguments were specified
                if (SourceData == null || XmpName == null || XmpValue == null)
                {
                    // If not display an error message
                    WriteMessage(MessageTypes.ERROR, "You have to specify the source path", "SOURCEPATH", "ERROR_SOURCE_PATH");
                }

                //  Check if the path exists
                if (!(File.Exists(SourceData)))
                {
                    WriteMessage(MessageTypes.ERROR, "Specified source data: " + SourceData, "SOURCEPATH", String.Empty);
                }

                // With no DESTPATH given, the XMP file path is derived from the source path, so a
                // source that fails the existence check never gets here because the error above
                // has already exited.
                if (DestData == null)
                    DestData = GetXmpPath(SourceData);

                // The derived or given XMP path must exist as well; WriteMessage with ERROR ends
                // the process, so the code below can assume both files are present.
                if (!(File.Exists(DestData)))
                {
                    WriteMessage(MessageTypes.ERROR, StringTable.DecodeString(typeof(StringTable), 643510059, 0) + DestData, String.Empty, StringTable.DecodeString(typeof(MessageTypes), 643510018, 4));
                }

                //  Get the source file info
                FileInfo SourceInfo = new FileInfo(SourceData);
                //  Set the source file path
                SourcePath = GetSourcePath(SourceInfo);

                // The paths are printed only after both existence checks have passed.
                Console.WriteLine("The source file is: " + SourceData);
                Console.WriteLine("The source path is: " + SourcePath);
                Console.WriteLine("The destination root path is: " + DestData);

                // The XMP file is read before the document is written, so WriteDocument sees the
                // loaded metadata.
                ReadXmp(DestData);
                WriteDocument();
            }

            catch (Exception e)
            {
                // Error processing message
                Console.WriteLine(e.Message);

                //  check if the verbos switch is specified
                if (Verbose)
                {
                    // Write the stack trace
                    Console.WriteLine(e.StackTrace);
                }
                //  Exit with an error
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Cuts the path at the last occurrence of the decoded separator and appends the decoded
        /// suffix. If the separator is absent, LastIndexOf returns -1 and Substring throws, which
        /// the catch in Main reports.
        /// </summary>
        private static String GetXmpPath(String path)
        {
            int pos = path.LastIndexOf(StringTable.DecodeString(typeof(MessageTypes), 643509749, 1));
            return path.Substring(0, pos) + StringTable.DecodeString(typeof(Program), 643509752, 8);
        }

        /// <summary>
        /// This method will display the various messages coming out of the application
        /// </summary>
        /// <param name="MessageType">The message type to display</param>
        /// <param name="MessageText">The message text to display</param>
        /// <param name="MessageObject">The message object to display</param>
        /// <param name="MessageID">The message ID to display</param>

        private static void WriteMessage(MessageTypes MessageType, String MessageText, String MessageObject, String MessageID)
        {
            //  If the incoming MessageObject has no data prefix it with the application name
            if (MessageObject.Equals(String.Empty))
                MessageObject = StringTable.DecodeString(typeof(MessageCatalog), 643509341, 6) + MessageObject;

            //  See if the message type is processing and if so display it to the
            //  screen and exit
            if (MessageType == MessageTypes.PROCESSING)
            {
                // PROCESSING messages print the bare text and return before the formatted line and
                // the exit switch.
                Console.WriteLine(MessageText);
                return;
            }

            //  Display message to the console
            if (MessageType != MessageTypes.BANNER)
                Console.WriteLine(String.Format("{0,-11} {1} {2} {3}, Version {4}, {5}", MessageType, MessageText, MessageObject, MessageID, Version, CompanyName));

            //  Determine what to do based on message type and exit the application on errors
            switch (MessageType)
            {
                // ERROR exits with 1000 when LogToFile is set and with 1 otherwise; the break is
                // never reached after Exit.
                case MessageTypes.ERROR:
                    if (LogToFile)
                        Environment.Exit(1000);
                    else
                        Environment.Exit(1);
                    break;

                // FATAL_ERROR always exits with 1, whatever LogToFile is.
                case MessageTypes.FATAL_ERROR:
                    Environment.Exit(1);
                    break;

                // BANNER is skipped by the formatted line above and prints only the raw text.
                case MessageTypes.BANNER:
                    Console.WriteLine(MessageText);
                    break;
            }
        }

        //  Enum to indicate the different types of error messages
        private enum MessageTypes
        {
            /// <summary>
            /// Only ERROR and FATAL_ERROR stop the run; INFORMATION, WARNING and CONVERSION_ERROR
            /// just print the formatted line.
            /// </summary>
            PROCESSING, INFORMATION, WARNING, ERROR, FATAL_ERROR, BANNER, CONVERSION_ERROR
        };
    }
}
