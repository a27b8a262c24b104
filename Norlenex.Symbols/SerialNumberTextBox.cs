/*
 * A text box that only keeps text matching the format chosen by Format: integers from 0 to 999,
 * one capital letter, a number below 100 with one or two decimals, or else one lowercase letter.
 * Pasting is always cancelled. Typed input is checked in OnPreviewTextInput. TextChanged puts back
 * the last text that passed IsValid, which is kept in _validText. Changing Format resets MaxLength
 * to the length of the part after the dash.
 */
using Norlenex.Symbols.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Utils;
using Utils.MVVM;

namespace Norlenex.Symbols
{
    public class SerialNumberTextBox : TextBox
    {
        /// <summary>
        /// Last text that passed IsValid. It starts empty, and IsValid accepts empty text, so
        /// TextChanged always has a valid value to restore.
        /// </summary>
        private string _validText = string.Empty;
        public SerialNumberTextBox()
        {
            // Three characters matches the upper bound of the default Format "0-999". The default
            // value does not call OnFormatChanged, so it is set here.
            MaxLength = 3;
            DataObject.AddPastingHandler(this, new DataObjectPastingEventHandler(OnPasting));
            this.TextChanged += SerialNumberTextBox_TextChanged;
        }

        private void SerialNumberTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Putting the text back assigns Text, which raises TextChanged again. When _validText
            // still passes IsValid, that nested call just stores it again.
            if(!IsValid(this.Text))
            {
                this.Text = _validText;
                return;
            }
            _validText = this.Text;
        }

        protected virtual void OnPasting(object sender, DataObjectPastingEventArgs args)
        {
            // Marking the paste handled and cancelling its command stops pasted text from reaching
            // the box. Derived classes can override this method.
            args.Handled = true;
            args.CancelCommand();
        }

        /// <summary>
        /// A Format that IsValid does not recognise falls through to the single-lowercase-letter
        /// rule.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(SerialNumberTextBox), new PropertyMetadata("0-999", OnFormatChanged));
        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            // SetCurrentValue changes the value without replacing a binding or style setter that
            // supplies it.
            set { SetCurrentValue(FormatProperty, value); }
        }

        private static void OnFormatChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            SerialNumberTextBox textBox = sender as SerialNumberTextBox;
            // Takes the text after the first dash as the upper bound. For example, "0.00-99.00"
            // gives "99.00" and MaxLength 5, and "A-Z" gives MaxLength 1. Format must contain a
            // dash, or indexing element 1 throws.
            string upperBound = textBox.Format.Split('-')[1];
            textBox.MaxLength = upperBound.Length;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            // At this point the incoming text has not been applied yet. When the current Text
            // fails, the composition's result range is cut out and the input is marked handled, so
            // it is not inserted.
            if(!IsValid(this.Text))
            {
                var textComp = e.TextComposition as System.Windows.Documents.FrameworkTextComposition;
                if(textComp != null)
                {
                    this.Text = this.Text.Remove(textComp.ResultOffset, textComp.ResultLength);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// 是否符合格式要求，空值或者完全匹配都返回true
        /// </summary>
        public bool IsValid(string text)
        {
            // Null or empty text counts as valid, so clearing the box is never reverted.
            if (string.IsNullOrEmpty(text))
                return true;

            if (Format == "000-999" || Format == "0-999")
            {
                int num = 0;
                // Both integer formats use the same range, and leading zeros parse away. For
                // example, "007" becomes 7 and passes under either format.
                if (int.TryParse(text, out num))
                {
                    if (num <= 999 && num >= 0)
                        return true;
                }
            }
            else if (Format == "A-Z")
            {
                // Only one character from 'A' to 'Z' passes. Longer text falls through to false.
                if (text.Length == 1)
                    return (text[0] >= 'A' && text[0] <= 'Z');
            }
            else if (Format == "0.0-99.0")
            {
                return IsValidDoubleChar(text, 1);
            }
            else if (Format == "0.00-99.00")
            {
                return IsValidDoubleChar(text, 2);
            }
            else
            {
                // Any other Format accepts exactly one character from 'a' to 'z'.
                if (text.Length == 1)
                    return (text[0] >= 'a' && text[0] <= 'z');
            }
            return false;
        }

        /// <summary>
        /// Accepts digits with at most one dot, which may not come first, at most decimalPartCount
        /// digits after the dot, and a value from 0 up to but not including 100. With 2 decimals,
        /// "12.34" passes, "12.345" fails the decimal count, "100" fails the range, and "5." passes
        /// because it is parsed as "5.0".
        /// </summary>
        private bool IsValidDoubleChar(string text, int decimalPartCount = 2)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;
            foreach(char c in text)
            {
                if(c<'0' || c > '9')
                {
                    if(c!='.')
                        return false;
                }
            }

            if (text.StartsWith(".") || text.Count(c => c == '.') > 1)
                return false;

            string numberText = text;
            // A trailing dot is allowed while the user is still typing. Appending 0 makes it
            // parse.
            if (numberText.EndsWith("."))
                numberText += "0";

            if(text.Contains("."))
            {
                int i = text.IndexOf(".");
                int count = text.Length - i - 1;
                if (count > decimalPartCount)
                    return false;
            }

            double num = 0;
            // Invariant culture keeps the dot as the decimal separator whatever the UI culture is.
            if (double.TryParse(numberText, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
            {
                if (num >= 0 && num < 100)
                    return true;
            }
            else
            {
                return false;
            }
            return false;
        }
    }
}
