/*
 * Combines a label TextBlock with a password input, forwarding name, label text and password reads
 * and writes to the inner elements and passing password changes out through PasswordChangedEvent.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFJunction.UI.CustomControls
{
    /// <summary>
    /// Interaction logic for SearchlightPassword.xaml
    /// </summary>
    public partial class SearchlightPassword : UserControl
    {
        public SearchlightPassword()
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

        /// <summary>
        /// Reads and writes go straight to the inner password box, so the value is never kept in a
        /// field of this class.
        /// </summary>
        public string Password
        {
            get { return SearchlightTextBoxcustom.Password; }
            set { SearchlightTextBoxcustom.Password = value; }
        }

        public event RoutedEventHandler PasswordChangedEvent;

        /// <summary>
        /// Relays the change with the inner sender; skipped when nobody has subscribed.
        /// </summary>
        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (PasswordChangedEvent != null)
                PasswordChangedEvent(sender, e);
        }
    }
}
