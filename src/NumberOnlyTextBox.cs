using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZensaTro
{
    /// <summary>
    /// Blocks typed characters other than digits and the negative sign.
    /// </summary>
    [System.ComponentModel.Description("Custom Textbox to allow numerics and symbols only to be entered")]
    public class NumberOnlyTextBox : TextBox
    {


        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            //accept numerics only
            e.Handled = !AreAllValidNumericChars(e.Text);

            base.OnPreviewTextInput(e);
        }

        bool AreAllValidNumericChars(string str)
        {
            bool ret = true; ;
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
