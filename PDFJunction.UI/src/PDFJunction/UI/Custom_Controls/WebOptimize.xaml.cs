/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout and holds no
 * other logic.
 */
namespace PDFJunction.UI.Custom_Controls {
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// WebOptimize
    /// </summary>
    public partial class WebOptimize : System.Windows.Controls.UserControl {
        
        public WebOptimize() {
            InitializeComponent();
        }
    }
}
