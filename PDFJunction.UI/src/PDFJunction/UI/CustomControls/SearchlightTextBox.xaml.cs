/*
 * Label-plus-text-box control with no behaviour of its own: each property simply forwards to the
 * inner TextBlock or text box, so reading a value reflects what the user has typed or what was
 * last set.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFJunction.UI.CustomControls
{
    /// <summary>
    /// Interaction logic for SearchlightTextBox.xaml
    /// </summary>
    public partial class SearchlightTextBox : UserControl
    {
        /// <summary>
        /// The inner elements are created here, so the properties cannot be used before this
        /// completes.
        /// </summary>
        public SearchlightTextBox()
        {
            InitializeComponent();
        }

        public string TextBlockName
        {
            get { return SearchlightTextBlock.Name; }
            set { SearchlightTextBlock.Name = value; }
        }

        public string TextBlockText
        {
            get { return SearchlightTextBlock.Text; }
            set { SearchlightTextBlock.Text = value; }
        }

        public string TextBoxName
        {
            get { return SearchlightTextBoxcustom.Name; }
            set { SearchlightTextBoxcustom.Name = value; }
        }

        public string TextBoxText
        {
            get { return SearchlightTextBoxcustom.Text; }
            set { SearchlightTextBoxcustom.Text = value; }
        }
    }
}
