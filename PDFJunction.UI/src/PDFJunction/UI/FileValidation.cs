/*
 * Checks a file path and a folder path against the disk and reports a message for each property
 * through IDataErrorInfo. The object-level Error is always empty, so only the indexer reports
 * problems.
 */
using System.IO;

namespace PDFJunction.UI
{
    class FileValidation : System.ComponentModel.IDataErrorInfo
    {

        public string File { get; set; }

        public string Folder { get; set; }

        public string Error
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Checks the disk again on every call. Any name other than File and Folder counts as
        /// valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                switch(columnName)
                {
                    case "File":

                        // File.Exists returns false for a null or empty path, so an unset path is
                        // reported as missing.
                        if (!System.IO.File.Exists(this.File))
                        {
                            result = "This File Does Not Exist";
                        }

                        break;

                    case "Folder":

                        if (!System.IO.Directory.Exists(this.Folder))
                        {
                            result = "This Folder does Not Exist";
                        }

                        break;

                }

                return result;
            }
        }
    }
}
