/*
 * Applies a MahApps.Metro accent and a light or dark base theme chosen by a shared static setting,
 * and wires WPF controls to data-context properties through validating two-way bindings. Callers
 * set CurrentTheme first and then call ChangeTheme for the whole application or for one window;
 * both overloads map the setting the same way. BindControl picks the target dependency property
 * from the control's type, and ClearError removes validation errors from that same property for
 * text and combo boxes.
 */
using MahApps.Metro;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using MahApps.Metro.Controls;
namespace PDFJunction.UI
{
	public static class UIHelper
	{
		/// <summary>
		/// This is a process-wide selection read by both ChangeTheme overloads, and changing it has
		/// no visible effect until ChangeTheme is called again.
		/// </summary>
		public static ThemeColour CurrentTheme
		{
			get;
			set;
		}
		public static void ChangeTheme(Application window)
		{
			// The Dark or Light prefix selects the base theme, and the colour selects the accent
			// by name. First throws InvalidOperationException if DefaultAccents has no accent with
			// that name, and any value not listed leaves the current theme unchanged.
			switch (UIHelper.CurrentTheme)
			{
			case ThemeColour.DarkBlue:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Blue"), Theme.Dark);
				return;
			case ThemeColour.DarkGreen:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Green"), Theme.Dark);
				return;
			case ThemeColour.DarkOrange:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Orange"), Theme.Dark);
				return;
			case ThemeColour.DarkPurple:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Purple"), Theme.Dark);
				return;
			case ThemeColour.DarkRed:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Red"), Theme.Dark);
				return;
			case ThemeColour.LightBlue:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Blue"), Theme.Light);
				return;
			case ThemeColour.LightGreen:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Green"), Theme.Light);
				return;
			case ThemeColour.LightOrange:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Orange"), Theme.Light);
				return;
			case ThemeColour.LightPurple:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Purple"), Theme.Light);
				return;
			case ThemeColour.LightRed:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Red"), Theme.Light);
				return;
			default:
				return;
			}
		}
		/// <summary>
		/// Applies the same mapping as the Application overload, but to the given window instead of
		/// the whole application.
		/// </summary>
		public static void ChangeTheme(Window window)
		{
			switch (UIHelper.CurrentTheme)
			{
			case ThemeColour.DarkBlue:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Blue"), Theme.Dark);
				return;
			case ThemeColour.DarkGreen:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Green"), Theme.Dark);
				return;
			case ThemeColour.DarkOrange:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Orange"), Theme.Dark);
				return;
			case ThemeColour.DarkPurple:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Purple"), Theme.Dark);
				return;
			case ThemeColour.DarkRed:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Red"), Theme.Dark);
				return;
			case ThemeColour.LightBlue:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Blue"), Theme.Light);
				return;
			case ThemeColour.LightGreen:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Green"), Theme.Light);
				return;
			case ThemeColour.LightOrange:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Orange"), Theme.Light);
				return;
			case ThemeColour.LightPurple:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Purple"), Theme.Light);
				return;
			case ThemeColour.LightRed:
				ThemeManager.ChangeTheme(window, ThemeManager.DefaultAccents.First((Accent a) => a.Name == "Red"), Theme.Light);
				return;
			default:
				return;
			}
		}
		/// <summary>
		/// Handles only a TextBox's text and a ComboBox's selected value; other controls, and
		/// controls with no binding on that property, are left untouched.
		/// </summary>
		public static void ClearError(Control targetControl)
		{
			DependencyProperty property = null;
			if (targetControl is TextBox)
			{
				property = TextBox.TextProperty;
			}
			else
			{
				if (targetControl is ComboBox)
				{
					property = Selector.SelectedValueProperty;
				}
			}
			if (property != null)
			{
				BindingExpressionBase bindingExpression = targetControl.GetBindingExpression(property);
				if (bindingExpression != null)
				{
					// ClearInvalid removes the binding's validation errors, so the error display
					// disappears until validation runs again.
					Validation.ClearInvalid(bindingExpression);
				}
			}
		}
		public static void BindControl(Control targetControl, string property)
		{
			// ComboBox and ListBox both bind SelectedValue, and CheckBox binds the IsChecked it
			// inherits from ToggleButton. For any other control type this stays null, and
			// SetBinding then throws ArgumentNullException.
			DependencyProperty dependencyProperty = null;
			if (targetControl is TextBox)
			{
				dependencyProperty = TextBox.TextProperty;
			}
			else
			{
				if (targetControl is ComboBox)
				{
					dependencyProperty = Selector.SelectedValueProperty;
				}
				else
				{
					if (targetControl is ToggleSwitch)
					{
						dependencyProperty = ToggleSwitch.IsCheckedProperty;
					}
					else
					{
						if (targetControl is DatePicker)
						{
							dependencyProperty = DatePicker.SelectedDateProperty;
						}
						else
						{
							if (targetControl is CheckBox)
							{
								dependencyProperty = ToggleButton.IsCheckedProperty;
							}
							else
							{
								if (targetControl is ListBox)
								{
									dependencyProperty = Selector.SelectedValueProperty;
								}
							}
						}
					}
				}
			}
			// The path resolves against the control's DataContext, and PropertyChanged pushes
			// every edit to the source at once. ValidatesOnDataErrors reads errors from the
			// source's IDataErrorInfo, NotifyOnValidationError raises Validation.Error, and
			// TargetNullValue shows a null source value as an empty string.
			Binding binding = new Binding(property)
			{
				Path = new PropertyPath(property, new object[0]),
				Mode = BindingMode.TwoWay,
				ValidatesOnDataErrors = true,
				NotifyOnValidationError = true,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
				TargetNullValue = string.Empty
			};
			BindingOperations.SetBinding(targetControl, dependencyProperty, binding);
		}
	}
}
