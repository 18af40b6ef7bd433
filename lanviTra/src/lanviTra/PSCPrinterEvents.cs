namespace lanviTra
{
    /// <summary>The source interface of the PDF printer's events, which the event provider serves.</summary>
    internal interface _IPSCPrinterEvents_Event
    {
    }
}
