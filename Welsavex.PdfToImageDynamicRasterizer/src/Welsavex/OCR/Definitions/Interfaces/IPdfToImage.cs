using System;
using iTextSharp.text.pdf;

namespace Welsavex.OCR.Definitions.Interfaces
{
    /// <summary>
    /// What an OCR caller asks of a PDF page renderer: page images, the page count and whether a
    /// page already holds text.
    /// </summary>
    public interface IPdfToImage : IDisposable
    {
        bool CreatePageImage(int pageNumber, string output);

        bool ContainsVisibleText(int pageNumber);

        bool ContainsHiddenText(int pageNumber);

        int PageCount { get; }

        PdfReader PdfReader { get; }

        string TempFolder { get; set; }

        bool RemoveExistingText { set; }
    }
}
