/*
 * Turns the current settings of three option panels into argument strings that are added to a
 * job's command line, with one static method per panel. Each method starts from an empty string
 * and appends a flag only for fields that hold non-blank text, so an untouched panel yields an
 * empty string or only its combo box values. Each text-derived flag carries its own leading space,
 * so the results can be joined directly onto other arguments.
 */
using System.Windows.Controls;
using PDFJunction.UI.Custom_Controls;

namespace PDFJunction.UI
{
    class JobOptions
    {
        /// <summary>
        /// Output order is /ToPage, then /PageSep, then /FromPage, each value wrapped in double
        /// quotes; for example start page 2 and end page 5 with no separator give  /ToPage="5"
        /// /FromPage="2".
        /// </summary>
        public static string GetExtractTextOption(ExtractText extract)
        {
            string extractOptions = string.Empty;

            // IsNullOrWhiteSpace alone already rejects null, empty and blank text, so a field
            // holding only spaces adds no flag; text that passes is copied as typed, with no
            // numeric check.
            if (!string.IsNullOrEmpty(extract.txtEndPage.SearchlightTextBoxcustom.Text) && !string.IsNullOrWhiteSpace(extract.txtEndPage.SearchlightTextBoxcustom.Text))
            {
                extractOptions += string.Format(" /ToPage=\"{0}\"", extract.txtEndPage.SearchlightTextBoxcustom.Text);
            }
            if (!string.IsNullOrEmpty(extract.txtPageSeperator.SearchlightTextBoxcustom.Text) && !string.IsNullOrWhiteSpace(extract.txtPageSeperator.SearchlightTextBoxcustom.Text))
            {
                extractOptions += string.Format(" /PageSep=\"{0}\"", extract.txtPageSeperator.SearchlightTextBoxcustom.Text);
            }
            if (!string.IsNullOrEmpty(extract.txtStartPage.SearchlightTextBoxcustom.Text) && !string.IsNullOrWhiteSpace(extract.txtStartPage.SearchlightTextBoxcustom.Text))
            {
                extractOptions += string.Format(" /FromPage=\"{0}\"", extract.txtStartPage.SearchlightTextBoxcustom.Text);
            }

            return extractOptions;
        }

        /// <summary>
        /// The split-mode combo picks the flags by position: index 0 gives -s, index 1 gives -k,
        /// index 2 adds a quoted -r range, index 3 adds -r and an unquoted -g repeat count, and any
        /// other index, including -1 when nothing is selected, adds no mode flag. For example,
        /// index 3 with ranges 1-3, repeat 2 and metadata on yields  -r "1-3" -g 2 -m followed by
        /// the version value.
        /// </summary>
        public static string GetSplitTiffs(SplitOptions split)
        {
            string splitOptions = string.Empty;

            if (split.cboSplitOptions.cboSearchlightComboBox.SelectedIndex == 0)
            {
                splitOptions += " -s ";
            }
            else if (split.cboSplitOptions.cboSearchlightComboBox.SelectedIndex == 1)
            {
                splitOptions += " -k ";
            }
            else
            {
                if (!string.IsNullOrEmpty(split.txtRanges.SearchlightTextBoxcustom.Text) && !string.IsNullOrWhiteSpace(split.txtRanges.SearchlightTextBoxcustom.Text))
                {
                    // Range text is ignored unless the mode index is 2 or 3, even when the box is
                    // filled.
                    if (split.cboSplitOptions.cboSearchlightComboBox.SelectedIndex == 2 || split.cboSplitOptions.cboSearchlightComboBox.SelectedIndex == 3) 
                        splitOptions = splitOptions + " -r \"" + split.txtRanges.SearchlightTextBoxcustom.Text + "\"";
                }
                if (!string.IsNullOrEmpty(split.txtRepeatEvery.SearchlightTextBoxcustom.Text) && !string.IsNullOrWhiteSpace(split.txtRepeatEvery.SearchlightTextBoxcustom.Text))
                {
                    if(split.cboSplitOptions.cboSearchlightComboBox.SelectedIndex == 3) splitOptions = splitOptions + " -g " + split.txtRepeatEvery.SearchlightTextBoxcustom.Text;
                }
            }

            if(split.cbRetainMetadata.ToggleSwitchIsChecked) splitOptions += " -m";
            if(split.cbRetainBookmark.ToggleSwitchIsChecked) splitOptions += " -b";
            // SelectedValue is appended with no separator, so the item's value must supply its own
            // leading space; a null SelectedValue throws NullReferenceException here.
            splitOptions += split.cboPDFAVersion.cboSearchlightComboBox.SelectedValue.ToString();

            return splitOptions;
        }

        /// <summary>
        /// Resolution text goes unquoted after /TIFFResolution= and the compression combo's value
        /// is added after it, so a typed 300 gives  /TIFFResolution=300 followed by that value.
        /// </summary>
        public static string GetPDFToTiff(PDFToTiffOptions pdfToTiff)
        {
            string tiffOptions = string.Empty;

            if (!string.IsNullOrEmpty(pdfToTiff.cboTiffResolution.SearchlightTextBoxcustom.Text) && !string.IsNullOrWhiteSpace(pdfToTiff.cboTiffResolution.SearchlightTextBoxcustom.Text))
            {
                tiffOptions = tiffOptions + " /TIFFResolution=" + pdfToTiff.cboTiffResolution.SearchlightTextBoxcustom.Text;
            }

            tiffOptions += pdfToTiff.cboTiffCompression.cboSearchlightComboBox.SelectedValue.ToString();

            return tiffOptions;
        }
    }
}
