/*
 * Enables the text-only check box for every output type except the first one in the custom combo
 * box, checking again on each selection change.
 */
using PDFJunction.UI.CustomControls;
using System.Windows;
using System.Windows.Controls;

namespace PDFJunction.UI.Custom_Controls
{
  /// <summary>
  /// Interaction logic for TiffToPDFOptions.xaml
  /// </summary>
  public partial class TiffToPDFOptions : UserControl
  {
    public TiffToPDFOptions()
    {
      InitializeComponent();
    }

    private void cboOutputType_ComboBoxSelectionChanged(object sender, RoutedEventArgs e)
    {
      // A SelectedIndex of -1, meaning nothing is selected, also enables the box.
      if (cboOutputType.cboSearchlightComboBox.SelectedIndex == 0)
        cbTextOnly.IsEnabled = false;
      else
        cbTextOnly.IsEnabled = true;
    }
  }
}
