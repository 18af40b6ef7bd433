using System;
using System.IO;
using org.apache.pdfbox.pdmodel;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("PdfPrinting")]

namespace PdfaTools
{
    internal sealed partial class PdfaConverter
    {
        /// <summary>
        /// Converts file to PDF/A part pdfaPart in place: the work is done on a copy in the temp
        /// folder, which replaces the file when it passes.
        /// </summary>
        public PdfaConverter(string file, int pdfaPart)
        {
            _pdfaPart = pdfaPart;
            _temparg.OutputFile = file;
            _temparg.SourceFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Path.GetFileName(file));
            File.Copy(file, _temparg.SourceFile, true);
            _temparg.pdDoc = PDDocument.load(_temparg.SourceFile);
        }

        public bool Run()
        {
            return Execute();
        }
    }
}
