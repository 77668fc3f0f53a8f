using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZensaTro
{
    /// <summary>
    /// Blocks typed or pasted characters other than digits and the negative sign.
    /// </summary>
    [System.ComponentModel.Description("Custom Textbox to allow numerics and symbols only to be entered")]
    public class NumberOnlyTextBox : TextBox
    {
        public NumberOnlyTextBox()
        {
            // Pasting does not raise OnPreviewTextInput, so pasted text is checked here.
            DataObject.AddPastingHandler(this, OnPasting);
        }

        void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            string text = e.DataObject.GetData(typeof(string)) as string;
            if (text == null) return;
            // Each character is checked as if typed, so a pasted negative number is accepted.
            for (int i = 0, l = text.Length; i < l; i++)
            {
                if (!AreAllValidNumericChars(text[i].ToString())) { e.CancelCommand(); return; }
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            //accept numerics only
            e.Handled = !AreAllValidNumericChars(e.Text);

            base.OnPreviewTextInput(e);
        }

        bool AreAllValidNumericChars(string str)
        {
            bool ret = true;
            // A minus typed alone is accepted at any caret position.
            if (str == NumberFormatInfo.CurrentInfo.NegativeSign) return ret;
            for (int i = 0, l = str.Length; i < l; i++)
            {
                char c = str[i];
                ret &= Char.IsDigit(c);
            }
            return ret;
        }

     
    }
}
