/*
 * Wraps a labelled combo box as one reusable control: each property reads or writes the matching
 * property of the inner TextBlock or ComboBox directly, so the control keeps no state of its own.
 * Selection changes of the inner ComboBox are passed out through IndexChanged. The named inner
 * elements exist only after InitializeComponent has run in the constructor, so the accessors
 * depend on that order.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFJunction.UI.CustomControls
{
    /// <summary>
    /// Interaction logic for SearchlightCombo.xaml
    /// </summary>
    public partial class SearchlightCombo : UserControl
    {
        public SearchlightCombo()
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

        public string ComboBoxName
        {
            get { return SearchlightComboBox.Name; }
            set { SearchlightComboBox.Name = value; }
        }

        /// <summary>
        /// Size goes straight to the TextBlock; leaving it unset keeps WPF's NaN, which means size
        /// to content.
        /// </summary>
        public double TextBlockWidth
        {
            get { return SearchlightTextBlock.Width; }
            set { SearchlightTextBlock.Width = value; }
        }

        public double TextBlockHeight
        {
            get { return SearchlightTextBlock.Height; }
            set { SearchlightTextBlock.Height = value; }
        }

        public System.Windows.Media.Brush TextBlockBackground
        {
            get { return SearchlightTextBlock.Background; }
            set { SearchlightTextBlock.Background = value; }
        }

        public double ComboBoxHeight
        {
            get { return SearchlightComboBox.Height; }
            set { SearchlightComboBox.Height = value; }
        }

        public double ComboBoxWidth
        {
            get { return SearchlightComboBox.Width; }
            set { SearchlightComboBox.Width = value; }
        }

        /// <summary>
        /// A value of -1 means no item is selected; setting a different index can raise the inner
        /// SelectionChanged, which in turn fires IndexChanged.
        /// </summary>
        public int ComboBoxSelectedIndex
        {
            get { return SearchlightComboBox.SelectedIndex; }
            set { SearchlightComboBox.SelectedIndex = value; }
        }

        public event RoutedEventHandler IndexChanged;

        /// <summary>
        /// Re-raises the inner selection change with the original sender and arguments, so
        /// subscribers see the inner ComboBox as sender, not this control; nothing happens when no
        /// handler is attached.
        /// </summary>
        private void SearchlightComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (null != IndexChanged)
                IndexChanged(sender, e);
        }
    }
}
