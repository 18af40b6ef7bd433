/*
 * Keeps the two bookmark toggle switches mutually exclusive. Turning either one on clears and
 * disables the other, and turning it off re-enables the other. Through these click handlers, at
 * most one of the two can be checked.
 */
namespace PDFJunction.UI.Custom_Controls {
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// MergePDFFiles
    /// </summary>
    public partial class MergePDFFiles : System.Windows.Controls.UserControl {
        
        public MergePDFFiles() {
            InitializeComponent();
        }
        
        private void cbRetainBookmarks_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (cbRetainBookmarks.ToggleSwitchIsChecked) {
                // The other switch is cleared as well as disabled, so it cannot stay on while the
                // user is unable to reach it.
                cbUseFileNameAsBookmarks.ToggleSwitchIsChecked = false;
                cbUseFileNameAsBookmarks.IsEnabled = false;
            }
            else {
                cbUseFileNameAsBookmarks.IsEnabled = true;
            }
        }
        
        private void cbUseFileNameAsBookmarks_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (cbUseFileNameAsBookmarks.ToggleSwitchIsChecked) {
                cbRetainBookmarks.ToggleSwitchIsChecked = false;
                cbRetainBookmarks.IsEnabled = false;
            }
            else {
                cbRetainBookmarks.IsEnabled = true;
            }
        }
    }
}
