/*
 * Opens a themed window. It reads a theme name from the first line of a file named "theme", found
 * by path rules based on the executing assembly's folder, and applies that theme through UIHelper
 * while the window is being constructed.
 */
using MahApps.Metro.Controls;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Navigation;


namespace PDFJunction.UI
{
    /// <summary>
    /// Interaction logic for TrialInformation.xaml
    /// </summary>
    public partial class TrialInformation : MetroWindow
    {
        public TrialInformation()
        {
            InitializeComponent();
            var theme = GetTheme();
            // Enum.Parse throws if the first line is not a ThemeColour name, or if it is null
            // because the file is empty.
            UIHelper.CurrentTheme = (ThemeColour)Enum.Parse(typeof(ThemeColour), theme);
            UIHelper.ChangeTheme(this);
        }

        public string GetTheme()
        {
            using (var sr = new StreamReader(GetThemePath(), false))
            {
                var theme = sr.ReadLine();
                return theme;
            }
        }
        private string GetThemePath()
        {
            var codebase = System.IO.Path.GetFullPath(Assembly.GetExecutingAssembly().Location);
            // A folder named "bin" in the directory path becomes "theme"; a folder whose name only
            // contains those letters keeps its name.
            codebase=System.Text.RegularExpressions.Regex.Replace(System.IO.Path.GetDirectoryName(codebase), @"(?<=^|[\\/])bin(?=[\\/]|$)", "theme");

            // For an assembly in ...\bin\, the result is ...\theme\theme: the bin segment is
            // replaced by theme, and then a file named theme is added to that folder.
            var path = System.IO.Path.Combine(codebase,"theme");
            return path;
        }
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Setting Handled marks the navigation request as dealt with once the URI has been
            // opened.
            e.Handled = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
