/*
 * A right-aligned TextBox whose text must parse as a decimal under the current culture with
 * NumberStyles.Any, and any edit that leaves text which does not parse resets the box to 0. The
 * minus key toggles the sign instead of typing a character. GetValue and SetValue convert between
 * the text and a decimal.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace memdb.controls
{
    public partial class numberinput : TextBox
    {
        private string _Text = "0";

        public numberinput()
        {
            InitializeComponent();

            this.TextAlign = HorizontalAlignment.Right;
        }

        public decimal GetValue()
        {
            decimal dTemp = 0;
            // TryParse sets dTemp to 0 on failure, so text that does not parse reads as 0.
            // NumberStyles.Any also accepts group separators, currency symbols and exponents, e.g.
            // "1,234.50" gives 1234.50 in a culture that uses those separators.
            if (decimal.TryParse(this.Text, NumberStyles.Any, null, out dTemp))
            {
            }
            return dTemp;
        }

        public void SetValue(string pValue, string pFormat)
        {
            decimal dTemp = 0;
            if (decimal.TryParse(pValue, NumberStyles.Any, null, out dTemp))
            {
            }
            // Input that does not parse shows as 0 in the given format. "1234.5" with "N2" gives
            // "1,234.50" in such a culture, which still parses in OnTextChanged and so is kept.
            this.Text = dTemp.ToString(pFormat);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar == '-')
            {
                e.Handled = true;
                // Every minus in the text is removed and at most one is put in front: "12" becomes
                // "-12" and "-12" becomes "12". The caret then moves to the end.
                if (this.Text.IndexOf("-") >= 0)
                    this.Text = this.Text.Replace("-", "");
                else
                    this.Text = "-" + this.Text.Replace("-", "");
                this.SelectionStart = this.Text.Length;
            }
            else
            {
                base.OnKeyPress(e);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            decimal dTemp = 0;
            string sTemp = this.Text;
            if (decimal.TryParse(sTemp, NumberStyles.Any, null, out dTemp))
            {
            }
            else
            {
                // An edit that breaks parsing replaces the whole text, not just the last key, e.g.
                // typing "a" after "12" or clearing the box. Setting base.Text runs this method
                // once more, and that run parses "0" and stops.
                base.Text = "0";
                // The 0 stands for an empty box and is selected, so what is typed next replaces it.
                this.SelectAll();
            }
        }
    }
}
