/*
 * Static KeyPress handlers for a TextBox that reject a key by setting Handled, as BitmapEdit
 * attaches them.
 */
using System;
using System.Windows.Forms;

namespace App.Tools
{
    public class EditRestrict
    {
        public static void FileNameKeyPress(object sender, KeyPressEventArgs e)
        {
            // Rejects the characters Windows does not allow in file names, plus '+', '[' and ']'.
            if (e.KeyChar == '\\'  || e.KeyChar == '*' || e.KeyChar == '<' ||
                e.KeyChar == '\"' || e.KeyChar == ':' || e.KeyChar == '>' ||
                e.KeyChar == '+' || e.KeyChar == '[' || e.KeyChar == ']' ||
                e.KeyChar == '/' || e.KeyChar == '?' || e.KeyChar == '|')
            {
                e.Handled = true;
            }
        }

        public static void NumberKeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters such as Backspace pass, so editing keys still work; pasted text
            // does not raise KeyPress and is not filtered.
            if ((!char.IsDigit(e.KeyChar)) && (!char.IsControl(e.KeyChar)))
                e.Handled = true;
        }

        public static void NumberHexKeyPress(object sender,KeyPressEventArgs e)
        {
            if ((!char.IsDigit(e.KeyChar)) && (!char.IsControl(e.KeyChar)))
            {
                // The character is upper-cased in place, so 'a' is entered as 'A'; anything
                // outside A to F is rejected.
                e.KeyChar = char.ToUpper(e.KeyChar);
                if (e.KeyChar < 'A' || e.KeyChar > 'F')
                    e.Handled = true;
            }
        }

        private static void OnRestrictTextChanged(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)sender;
            if (!(txt.Text.Length > 0))
            {
                // 默认状态监听到空文本时修改数值为0
                txt.Text = "0";
            }
            else
            {
                // Keeps the text within 0..255; text that is not an integer makes Convert.ToInt32
                // throw.
                int iConvertRgbNum = Convert.ToInt32(txt.Text);
                // 默认状态监听到小于0数值的参数时修改数值为0
                if (iConvertRgbNum < 0)
                {
                    txt.Text = "0";
                }
                else if (iConvertRgbNum > 255)
                {
                    txt.Text = "255"; // 默认状态监听到大于255的数值时修改数值为255
                }
            }
        }

    }
}
