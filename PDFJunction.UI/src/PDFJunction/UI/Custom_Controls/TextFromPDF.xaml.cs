using System.Windows;
using System.Windows.Controls;

namespace PDFJunction.UI.Custom_Controls
{
  /// <summary>
  /// Interaction logic for ExtractTextOptions.xaml
  /// </summary>
  public partial class ExtractText : UserControl
  {
    /// <summary>
    /// Holds the page range and separator inputs; no logic runs here.
    /// </summary>
    public ExtractText()
    {
      InitializeComponent();
    }
  }
}
