namespace PDFJunction.UI
{
    /// <summary>The base theme and accent colour of the window, as UIHelper applies them.</summary>
    public enum ThemeColour
    {
        DarkBlue,
        DarkGreen,
        DarkOrange,
        DarkPurple,
        DarkRed,
        LightBlue,
        LightGreen,
        LightOrange,
        LightPurple,
        LightRed
    }
}
