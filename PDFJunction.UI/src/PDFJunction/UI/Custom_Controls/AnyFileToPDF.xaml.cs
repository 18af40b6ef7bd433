/*
 * Code-behind for a user control whose only logic is its constructor, which loads the control's
 * layout defined in XAML.
 */
namespace PDFJunction.UI.Custom_Controls {
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// AnyFileToPDF
    /// </summary>
    public partial class AnyFileToPDF : System.Windows.Controls.UserControl {
        
        public AnyFileToPDF() {
            InitializeComponent();
        }
    }
}
