namespace PDFJunction.UI
{
    /// <summary>
    /// Item added to the combo boxes
    /// </summary>
    public class ComboBoxItem
    {
        /// <summary>
        /// All three fields stay null until set. Changes raise no notification, so editing an item
        /// after it is bound does not refresh the list.
        /// </summary>
        private string _Name;
        private string _Value;
        private string _ToolTip;

        /// <summary>
        /// Name displayed by the combobox item
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// CLI switch or value for the combobox
        /// </summary>
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// Tooltip to be dispalyed over the combobox item
        /// </summary>
        public string ToolTip
        {
            get { return _ToolTip; }
            set { _ToolTip = value; }
        }
    }
}
