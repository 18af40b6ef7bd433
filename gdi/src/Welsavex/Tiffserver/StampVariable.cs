/*
 * A plain data holder with twelve auto-implemented string properties and no behaviour of its own.
 * Sizes, positions and page numbers are all kept as strings, so any conversion or checking falls
 * to the code that reads them.
 */
namespace Welsavex.Tiffserver {
    internal class StampVariable {
        public string Name { get; set; }
        public string Text { get; set; }
        public string FontSize { get; set; }
        public string Font { get; set; }
        public string TextMode { get; set; }
        public string VPos { get; set; }
        public string HPos { get; set; }
        public string Diagonal { get; set; }
        public string Weight { get; set; }
        public string StartPage { get; set; }
        public string EndPage { get; set; }
        public string PageIncrement { get; set; }
    }
}
