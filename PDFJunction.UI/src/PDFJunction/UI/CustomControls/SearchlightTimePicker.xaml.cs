/*
 * Hour-and-minute picker: two text boxes found inside txtSelectedTime's template hold zero-padded
 * hours and minutes, and txtSelectedTime itself shows their combined TimeSpan text. Setting
 * TextBoxText parses a date-time, stores it and writes its hour and minute into the boxes, and
 * OnApplyTemplate writes the stored time again. The increase and decrease buttons step whichever
 * box last took focus, wrapping around the day and carrying between minutes and hours, then
 * refresh the combined text. GetSelectedTime reads the boxes back as a TimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PDFJunction.UI.CustomControls
{
    public partial class SearchlightTimePicker : UserControl
    {
        /// <summary>
        /// The time set through TextBoxText, which OnApplyTemplate shows again; 00:00 until one is
        /// set.
        /// </summary>
        private DateTime SelectedTime;

        /// <summary>
        /// Hour and minute boxes inside txtSelectedTime's template, set by their Loaded handlers or
        /// looked up by SetTime(DateTime); the click handlers and GetSelectedTime expect both to be
        /// non-null.
        /// </summary>
        private TextBox txtHours, txtMinutes;
        private int maxValueHour = 23;
        private int minValue = 0;
        private int maxValueMinutes = 59;
        /// <summary>
        /// Which box the buttons step: "hour" selects hours, and any other value, including the
        /// starting "empty", makes them step minutes.
        /// </summary>
        private string currentlySelectedTextBox = "empty";

        public SearchlightTimePicker()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SetTime(SelectedTime);
        }

        public string TextBlockText
        {
            get { return SearchlightTextBlock.Text; }
            set { SearchlightTextBlock.Text = value; }
        }

        public string TextBoxName
        {
            get { return txtSelectedTime.Name; }
            set { txtSelectedTime.Name = value; }
        }

        public string TextBoxText
        {
            get { return GetSelectedTime().ToString(); }
            // DateTime.Parse throws on text it cannot read, before the stored time changes; only
            // hour and minute are shown, so "2:05 PM" becomes 14 and 05.
            set { SelectedTime = DateTime.Parse(value); SetTime(SelectedTime); }
        }

        private bool SetTime(DateTime time)
        {
            // Looks the boxes up only when neither has been captured yet, applying the template
            // first so FindName can find its named parts.
            if (txtHours == null && txtMinutes == null)
            {
                txtSelectedTime.ApplyTemplate();
                txtHours = txtSelectedTime.Template.FindName("txtHours", txtSelectedTime) as TextBox;
                txtMinutes = txtSelectedTime.Template.FindName("txtMinutes", txtSelectedTime) as TextBox;
            }

            // If either box is still missing, nothing is written and false is returned;
            // OnApplyTemplate later writes the stored time again.
            if (txtHours != null && txtMinutes != null)
            {
                // Pads to two digits, so hour 7 shows as "07".
                if (time.Hour.ToString().Length == 1)
                    txtHours.Text = "0" + time.Hour.ToString();
                else
                    txtHours.Text = time.Hour.ToString();

                if (time.Minute.ToString().Length == 1)
                    txtMinutes.Text = "0" + time.Minute.ToString();
                else
                    txtMinutes.Text = time.Minute.ToString();

                return true;
            }
            else
                return false;
        }

        private void PART_IncreaseTime_Click(object sender, RoutedEventArgs e)
        {
            // Drops one leading zero before parsing; "00" becomes "0", which still parses as 0.
            if (txtHours.Text.StartsWith("0"))
                txtHours.Text = txtHours.Text.Substring(1);

            if (txtMinutes.Text.StartsWith("0"))
                txtMinutes.Text = txtMinutes.Text.Substring(1);

            int Value;
            if (currentlySelectedTextBox == "hour")
            {
                Int32.TryParse(txtHours.Text, out Value);
                if (Value < maxValueHour)
                {
                    Value = Value + 1;
                    txtHours.Text = Value.ToString();
                }
                else
                {
                    txtHours.Text = "00";
                }
            }
            else // minutes
            {
                // A failed parse leaves the hour at 0, as in the hour branch.
                int hours;
                Int32.TryParse(txtHours.Text, out hours);
                Int32.TryParse(txtMinutes.Text, out Value);
                // Example at 09:59: 59 is not below 59 and hour 9 is below 23, so the boxes become
                // 10 and 00; at 23:59 both wrap to 00.
                if (Value < maxValueMinutes)
                {
                    Value = Value + 1;
                    txtMinutes.Text = Value.ToString();
                }
                else if (hours < maxValueHour)
                {
                    txtHours.Text = (hours + 1).ToString();
                    txtMinutes.Text = "00";
                }
                else
                {
                    txtMinutes.Text = "00";
                    txtHours.Text = "00";
                }
            }

            // Restores the two-digit padding removed at the start, then refreshes the combined
            // text.
            if (txtMinutes.Text.Length == 1)
                txtMinutes.Text = "0" + txtMinutes.Text;

            if (txtHours.Text.Length == 1)
                txtHours.Text = "0" + txtHours.Text;

            SetTime();
        }

        private void PART_DecrementTime_Click(object sender, RoutedEventArgs e)
        {
            if (txtHours.Text.StartsWith("0"))
                txtHours.Text = txtHours.Text.Substring(1);

            if (txtMinutes.Text.StartsWith("0"))
                txtMinutes.Text = txtMinutes.Text.Substring(1);

            int Value;
            if (currentlySelectedTextBox == "hour")
            {
                Int32.TryParse(txtHours.Text, out Value);
                if (Value > minValue)
                {
                    Value = Value - 1;
                    txtHours.Text = Value.ToString();
                }
                else
                {
                    // Hour 0 wraps to 23; the wrap values in this method are literals, not
                    // maxValueHour or maxValueMinutes.
                    txtHours.Text = "23";
                }
            }
            else // minutes
            {
                int hours;
                Int32.TryParse(txtHours.Text, out hours);
                Int32.TryParse(txtMinutes.Text, out Value);
                // Minute 0 borrows an hour, so 10:00 becomes 09:59 after padding, and 00:00 wraps
                // to 23:59.
                if (Value > minValue)
                {
                    Value = Value - 1;
                    txtMinutes.Text = Value.ToString();
                }
                else if (hours > minValue)
                {
                    txtMinutes.Text = "59";
                    txtHours.Text = (hours - 1).ToString();
                }
                else
                {
                    txtMinutes.Text = "59";
                    txtHours.Text = "23";
                }
            }

            if (txtMinutes.Text.Length == 1)
                txtMinutes.Text = "0" + txtMinutes.Text;

            if (txtHours.Text.Length == 1)
                txtHours.Text = "0" + txtHours.Text;

            SetTime();
        }

        private void txtHoursGotFocus(object sender, RoutedEventArgs e)
        {
            // Sets which box the buttons step; losing focus does not reset it, so the buttons keep
            // stepping this box.
            currentlySelectedTextBox = "hour";
            SetTime();
        }

        public TimeSpan GetSelectedTime()
        {
            // An unparseable string, such as one from an empty box, leaves TimeSpan.Zero; "9:5"
            // parses as 09:05:00.
            string TimeString = txtHours.Text + ":" + txtMinutes.Text;

            TimeSpan Timespan;
            TimeSpan.TryParse(TimeString, out Timespan);

            return Timespan;
        }

        private void txtMinutesGotFocus(object sender, RoutedEventArgs e)
        {
            currentlySelectedTextBox = "minute";
            SetTime();
        }

        private void SetTime()
        {
            // TimeSpan text includes seconds, so this box shows e.g. "14:05:00", the same form
            // TextBoxText returns.
            this.txtSelectedTime.Text = GetSelectedTime().ToString();
        }

        private void txtHoursLostFocus(object sender, RoutedEventArgs e)
        {
            SetTime();
        }

        private void txtMinutesLostFocus(object sender, RoutedEventArgs e)
        {
            SetTime();
        }

        private void txtHoursLoaded(object sender, RoutedEventArgs e)
        {
            // Captures the template's hour box as it loads; a sender that is not a TextBox leaves
            // the field null.
            txtHours = sender as TextBox;
        }

        private void txtMinutesLoaded(object sender, RoutedEventArgs e)
        {
            txtMinutes = sender as TextBox;
        }
    }
}
