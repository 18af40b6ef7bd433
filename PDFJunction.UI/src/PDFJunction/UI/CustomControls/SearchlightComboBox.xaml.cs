/*
 * Pairs a label TextBlock with a selection control, exposing the label's name and text as
 * pass-through properties and relaying the inner selection notification through
 * ComboBoxSelectionChanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFJunction.UI.CustomControls
{
    /// <summary>
    /// Interaction logic for SearchlightComboBox.xaml
    /// </summary>
    public partial class SearchlightComboBox : UserControl
    {
        public SearchlightComboBox()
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

        public event RoutedEventHandler ComboBoxSelectionChanged;

        /// <summary>
        /// Passes on the sender and arguments unchanged; with no subscriber the notification is
        /// dropped.
        /// </summary>
        private void SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (null != ComboBoxSelectionChanged)
                ComboBoxSelectionChanged(sender, e);
        }
    }
}
