/*
 * Enables or disables the text-only switch each time the output-type combo box selection changes.
 */
namespace PDFJunction.UI.Custom_Controls {
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// MergeTiffToPdf
    /// </summary>
    public partial class MergeTiffToPdf : System.Windows.Controls.UserControl {
        
        public MergeTiffToPdf() {
            InitializeComponent();
        }
        
        private void cboOutputType_ComboBoxSelectionChanged(object sender, System.Windows.RoutedEventArgs e) {
            // Only index 0, the first entry, disables the text-only switch. Any other index,
            // including -1 when nothing is selected, enables it.
            if (cboOutputType.cboSearchlightComboBox.SelectedIndex == 0) {
                cbTextOnly.IsEnabled = false;
            }
            else {
                cbTextOnly.IsEnabled = true;
            }
        }
    }
}
