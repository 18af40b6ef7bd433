/*
 * Labelled toggle switch that adds a bindable checked state held as a dependency property,
 * alongside header text forwarded to the inner switch and relayed Click and Checked events.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PDFJunction.UI.CustomControls
{
    /// <summary>
    /// Interaction logic for SearchlightToggleSwitchYesNo.xaml
    /// </summary>
    public partial class SearchlightToggleSwitchYesNo : UserControl
    {
        /// <summary>
        /// Registered with default false; because the metadata sets no two-way flag, bindings to it
        /// are one-way unless a binding asks for TwoWay.
        /// </summary>
        public static readonly DependencyProperty ToggleSwitchIsCheckedProperty = DependencyProperty.Register("ToggleSwitchIsChecked", typeof(bool), typeof(SearchlightToggleSwitchYesNo), new FrameworkPropertyMetadata(false));

        [Bindable(true)]
        public bool ToggleSwitchIsChecked
        {
            // The value lives in the dependency property system, not in the inner switch; code
            // here copies nothing between the two.
            get { return (bool)this.GetValue(ToggleSwitchIsCheckedProperty); }
            set { this.SetValue(ToggleSwitchIsCheckedProperty, value); }
        }

        public SearchlightToggleSwitchYesNo()
        {
            InitializeComponent();
        }

        public string TextBlockText
        {
            // Reading requires a non-null Header, since ToString is called on it.
            get { return ToggleSwitch.Header.ToString(); }
            set { ToggleSwitch.Header = value; }
        }

        public event RoutedEventHandler Click;

        private void ToggleSwitchClick(object sender, RoutedEventArgs e)
        {
            if (null != Click)
                Click(sender, e);
        }

        public event RoutedEventHandler Checked;

        private void ToggleSwitchChecked(object sender, RoutedEventArgs e)
        {
            if (null != Checked)
                Checked(sender, e);
        }
    }
}
