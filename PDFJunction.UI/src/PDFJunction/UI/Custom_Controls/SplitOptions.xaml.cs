/*
 * Keeps the split inputs in step with the chosen split mode. Whenever the custom combo box's
 * selection changes, the ranges box and the repeat-every box are enabled only for the modes that
 * use them.
 */
using PDFJunction.UI.CustomControls;
using System.Windows;
using System.Windows.Controls;

namespace PDFJunction.UI.Custom_Controls
{
  /// <summary>
  /// Interaction logic for SplitOptions.xaml
  /// </summary>
  public partial class SplitOptions : UserControl
  {
    public SplitOptions()
    {
      InitializeComponent();
    }

    private void cboSplitOptions_ComboBoxSelectionChanged(object sender, RoutedEventArgs e)
    {
      ComboBoxItem selected = cboSplitOptions.cboSearchlightComboBox.SelectedItem as ComboBoxItem;
      // The item's Value string picks the mode. Any value other than the three below leaves both
      // boxes as they were.
      string value = (string)selected.Value;

      switch (value)
      {
        case "single":
          txtRanges.IsEnabled = false;
          txtRepeatEvery.IsEnabled = false;
          break;

        case "ranges":
          txtRanges.IsEnabled = true;
          txtRepeatEvery.IsEnabled = false;
          break;

        case "repeatranges":
          txtRanges.IsEnabled = true;
          txtRepeatEvery.IsEnabled = true;
          break;
      }
    }
  }
}
