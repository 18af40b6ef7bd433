// Stand-in for MahApps.Metro (a WPF styling library that no registry serves here): the window,
// the toggle switch and the theme manager that the PDFJunction desktop UI uses, as plain WPF.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    /// <summary>A labelled on/off switch; the labels name its two states.</summary>
    public class ToggleSwitch : ToggleButton
    {
        public string OnLabel { get; set; }
        public string OffLabel { get; set; }

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ToggleSwitch));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }
}

namespace MahApps.Metro
{
    public enum Theme
    {
        Light,
        Dark
    }

    public class Accent
    {
        public string Name { get; set; }
    }

    /// <summary>Keeps the application's accent colour and base theme.</summary>
    public static class ThemeManager
    {
        public static readonly IEnumerable<Accent> DefaultAccents = new[]
        {
            new Accent { Name = "Blue" }, new Accent { Name = "Green" }, new Accent { Name = "Orange" },
            new Accent { Name = "Purple" }, new Accent { Name = "Red" }
        };

        public static void ChangeTheme(Application application, Accent accent, Theme theme)
        {
            application.Resources["Accent"] = accent.Name;
            application.Resources["Theme"] = theme;
        }

        public static void ChangeTheme(Window window, Accent accent, Theme theme)
        {
            window.Resources["Accent"] = accent.Name;
            window.Resources["Theme"] = theme;
        }
    }
}
