/*
 * Builds a job for the command-line tool from the window's controls and starts it. The constructor
 * first reads the licence key from license.txt beside the assembly and shows the result in the
 * banner, and only then fills the combo lists, so the operation list follows the licence. Changing
 * the operation puts the matching options panel in place. Run, SaveJob and Options share the same
 * operation, source and target values; Run starts the tool with them, and SaveJob writes them to a
 * job file. LoadJob reads operation, source and target back from a job file.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using PDFJunction.UI.Custom_Controls;
using PDFJunction.UI.CustomControls;

namespace PDFJunction.UI
{
    /// <summary>
    /// The job window: the operation, its options panel, the source and the target, turned into
    /// the command line of PDFJunction.exe (-operation -i=source -o=target options).
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>Professional edition, as the licence says; it widens the operation list.</summary>
        public static bool IsPE;

        /// <summary>
        /// Each panel is created once and kept, so a user can switch operations back and forth
        /// without losing the panel's selections.
        /// </summary>
        private readonly SplitOptions split = new SplitOptions();
        private readonly MergePDFFiles merge = new MergePDFFiles();
        private readonly PDFToPDFA pdfa = new PDFToPDFA();

        public MainWindow()
        {
            InitializeComponent();
            string keyFile = Path.Combine(Path.GetDirectoryName(typeof(MainWindow).Assembly.Location), "license.txt");
            // When the file is missing, readLicence receives an empty key. Otherwise it receives
            // the file's text with surrounding whitespace trimmed.
            txtBanner.Text = new LicenseManager().readLicence(File.Exists(keyFile) ? File.ReadAllText(keyFile).Trim() : string.Empty);

            // The lists are built after the licence check, which decides the operations.
            new LoadComboBoxes();
            Fill(cboOperation, LoadComboBoxes.Operations);
            Fill(split.cboSplitOptions, LoadComboBoxes.SplitOptions);
            Fill(split.cboPDFAVersion, LoadComboBoxes.PDFAVersion);
            Fill(merge.cboPDFAVersion, LoadComboBoxes.PDFAVersion);
            Fill(pdfa.cboPDFAVersion, LoadComboBoxes.PDFAVersion2);

            // The trial notice depends only on whether the returned banner text contains "Trial".
            if (txtBanner.Text.Contains("Trial"))
                new TrialInformation().Show();
        }

        /// <summary>
        /// Binds the list to the inner combo, shows each item's Name, and selects the first item,
        /// so that the combo has a selection right away unless the list is empty.
        /// </summary>
        private static void Fill(SearchlightComboBox combo, List<ComboBoxItem> items)
        {
            combo.cboSearchlightComboBox.ItemsSource = items;
            combo.cboSearchlightComboBox.DisplayMemberPath = "Name";
            combo.cboSearchlightComboBox.SelectedIndex = 0;
        }

        private string Operation
        {
            // Every other method compares this value with "split", "merge" and "pdfa", so these
            // values must match the operation list exactly.
            get { return (string)cboOperation.cboSearchlightComboBox.SelectedValue; }
        }

        private void OperationChanged(object sender, RoutedEventArgs e)
        {
            // Any other operation, such as get, leaves the panel area empty.
            panel.Content = Operation == "split" ? split : Operation == "merge" ? merge : Operation == "pdfa" ? (UserControl)pdfa : null;
        }

        /// <summary>The options of the operation's panel, as its command line fragments.</summary>
        private string Options()
        {
            switch (Operation)
            {
                case "split":
                    return JobOptions.GetSplitTiffs(split);
                case "merge":
                    // For example, with both switches on this gives " -b -m" and then the selected
                    // version value, appended with no separator added here.
                    return (merge.cbRetainBookmarks.ToggleSwitchIsChecked ? " -b" : "") + (merge.cbRetainMetadata.ToggleSwitchIsChecked ? " -m" : "") + merge.cboPDFAVersion.cboSearchlightComboBox.SelectedValue;
                case "pdfa":
                    return (string)pdfa.cboPDFAVersion.cboSearchlightComboBox.SelectedValue;
                default:
                    // Operations without a panel add no options.
                    return string.Empty;
            }
        }

        private string CommandLine()
        {
            // For example, operation merge with source "in" and target "out.pdf" gives -merge
            // -i="in" -o="out.pdf" followed by Options(). The quotes keep paths that contain
            // spaces together as one argument.
            return "-" + Operation + " -i=\"" + browseSource.TextBoxText + "\" -o=\"" + browseTarget.TextBoxText + "\"" + Options();
        }

        private void Run(object sender, RoutedEventArgs e)
        {
            // Helper.PDFJunction is the file that Process.Start launches. The window does not wait
            // for the tool to finish and does not read its exit code.
            Process.Start(Helper.PDFJunction, CommandLine());
        }

        private void SaveJob(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog { Filter = "Job files (*.xml)|*.xml" };
            if (dialog.ShowDialog(this) != true)
                return;
            // Joboptions stores the options as one built command-line fragment, not as the state
            // of each panel control.
            JobDefinition job = new JobDefinition { Operation = Operation, Sourcefiles = browseSource.TextBoxText, Target = browseTarget.TextBoxText, Joboptions = Options() };
            job.SaveJobDefinition(dialog.FileName);
        }

        private void LoadJob(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "Job files (*.xml)|*.xml" };
            if (dialog.ShowDialog(this) != true)
                return;
            JobDefinition job = JobDefinition.LoadJobDefinition(dialog.FileName);
            // Only the operation, source and target are read back. The stored options string is
            // not applied to any panel.
            cboOperation.cboSearchlightComboBox.SelectedValue = job.Operation;
            browseSource.TextBoxText = job.Sourcefiles;
            browseTarget.TextBoxText = job.Target;
        }
    }
}
