namespace PDFJunction.UI.Custom_Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PDFToTiffOptions.xaml
    /// </summary>
    public partial class PDFToTiffOptions : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PDFToTiffOptions"/> class. 
        /// </summary>
        public PDFToTiffOptions()
        {
            // This creates the named children cboTiffCompression and cboTiffResolution declared in
            // the XAML. They are null until it runs.
            this.InitializeComponent();
        }
    }
}
