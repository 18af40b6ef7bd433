namespace PDFJunction.UI.CustomControls
{
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using Forms = System.Windows.Forms;

    /// <summary>
    /// This is the searchlight browse usercontrol code.
    /// </summary>
    public partial class SearchlightBrowse : UserControl
    {
        /// <summary>
        /// The last selected folder path.
        /// </summary>
        private static string selectedPath = string.Empty;

        /// <summary>
        /// Construtor of the SearchlightBrowse Class
        /// </summary>
        public SearchlightBrowse()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the smarttextblockname.
        /// </summary>
        /// <value>The smarttextblockname.</value>
        public string TextBlockName
        {
            get
            {
                return this.SearchlightTextBlock.Name;
            }

            set
            {
                this.SearchlightTextBlock.Name = value;
            }
        }

        /// <summary>
        /// Gets or sets the smarttextblocktext.
        /// </summary>
        /// <value>The smarttextblocktext.</value>
        public string TextBlockText
        {
            get
            {
                return this.SearchlightTextBlock.Text;
            }

            set
            {
                this.SearchlightTextBlock.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the SmartTextBoxName.
        /// </summary>
        /// <value>The SmartTextBoxName.</value>
        public string TextBoxName
        {
            get
            {
                return this.SearchlightTextBoxcustom.Name;
            }

            set
            {
                this.SearchlightTextBoxcustom.Name = value;
            }
        }

        /// <summary>
        /// Gets or sets the smarttextboxtext.
        /// </summary>
        /// <value>The smarttextboxtext.</value>
        public string TextBoxText
        {
            get
            {
                return this.SearchlightTextBoxcustom.Text;
            }

            set
            {
                this.SearchlightTextBoxcustom.Text = value;
            }
        }

        /// <summary>
        /// Handles the RoutedEventHandler event.
        /// </summary>
        public event RoutedEventHandler BrowseButtonClick;

        /// <summary>
        /// Browses the file.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public void btnBrowseFileClick(object sender, RoutedEventArgs e)
        {
            // Tag picks the dialog. "folder" opens a folder browser, and any other value opens a
            // file dialog. A non-string Tag makes this cast throw, while a null Tag falls through
            // to an unfiltered file dialog.
            if ((string)this.Tag == "folder")
            {
                var fbd = new Forms.FolderBrowserDialog();

                // selectedPath is static, so every instance opens at the last folder chosen in any
                // instance. It is used only while that folder still exists.
                if (Directory.Exists(selectedPath)) { fbd.SelectedPath = selectedPath; }

                if (fbd.ShowDialog() == Forms.DialogResult.OK)
                {
                    // The text box and the remembered path both receive the value returned by
                    // ResolveToUNC, not the raw dialog path.
                    this.SearchlightTextBoxcustom.Text = Helper.ResolveToUNC(fbd.SelectedPath);
                    selectedPath = Helper.ResolveToUNC(fbd.SelectedPath);
                }
                fbd.Dispose();
            }
            else
            {
                var ofd = new Microsoft.Win32.OpenFileDialog();

                // For TIFFs
                if ((string)this.Tag == "tif")
                {
                    ofd.DefaultExt = ".tif.tiff";
                    ofd.Filter = "Tif files (*.tif)|*.tif|TIFF files (*.TIFF)|*.TIFF";
                }
                else if ((string)this.Tag == "pdf")
                {
                    ofd.DefaultExt = ".pdf";
                    ofd.Filter = "PDF files (*.pdf)|*.pdf";
                }

                var result = ofd.ShowDialog();

                // ShowDialog returns a nullable bool that is true only on OK. On cancel or close,
                // the text box keeps its old value.
                if (result == true)
                {
                    var fileName = ofd.FileName;

                    this.SearchlightTextBoxcustom.Text = Helper.ResolveToUNC(fileName);
                }
            }

            // Check to make sure the user wrote another event handler.
            if (this.BrowseButtonClick != null)
            {
                this.BrowseButtonClick(sender, e);
            }
        }

        /// <summary>
        /// Handles the TextChanged event.
        /// </summary>
        public event RoutedEventHandler TextChanged;

        /// <summary>
        /// Searchlight the text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SearchlightTextChanged(object sender, RoutedEventArgs e)
        {
            // The sender passed on is the inner TextBox, not this control.
            if (this.TextChanged != null)
            {
                this.TextChanged(sender, e);
            }
        }
    }
}
