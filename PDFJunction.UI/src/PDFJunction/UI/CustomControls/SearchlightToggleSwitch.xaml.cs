/*
 * Labelled toggle switch whose header text and checked state are forwarded to an inner switch,
 * with its click relayed through Click.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFJunction.UI.CustomControls
{
    /// <summary>
    /// Interaction logic for SearchlightToggleSwitch.xaml
    /// </summary>
    public partial class SearchlightToggleSwitch : UserControl
    {
        public SearchlightToggleSwitch()
        {
            InitializeComponent();
        }

        public string TextBlockText
        {
            // Reading requires a non-null Header, since ToString is called on it.
            get { return ToggleSwitch.Header.ToString(); }
            set { ToggleSwitch.Header = value; }
        }

        public bool ToggleSwitchIsChecked
        {
            // The cast requires IsChecked to hold a value when read.
            get { return (bool)ToggleSwitch.IsChecked; }
            set { ToggleSwitch.IsChecked = value; }
        }

        public event RoutedEventHandler Click;

        private void ToggleSwitchClick(object sender, RoutedEventArgs e)
        {
            if (null != Click)
                Click(sender, e);
        }
    }
}
