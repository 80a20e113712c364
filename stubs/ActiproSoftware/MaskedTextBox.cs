// Stand-in for Actipro's MaskedTextBox: a text box whose whole text must match the regular expression in Mask.
// Typed or pasted input that would make the text stop matching is refused; text set from code is taken as it is.
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Editors
{
    public class MaskedTextBox : TextBox
    {
        public MaskedTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        public string Mask { get; set; }

        public new event EventHandler<StringPropertyChangedRoutedEventArgs> TextChanged;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (TextChanged != null)
            {
                TextChanged(this, new StringPropertyChangedRoutedEventArgs());
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !IsAccepted(e.Text);
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The space key reaches a TextBox without a PreviewTextInput.
            if (e.Key == Key.Space)
            {
                e.Handled = !IsAccepted(" ");
            }
            base.OnPreviewKeyDown(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!IsAccepted(e.DataObject.GetData(DataFormats.UnicodeText) as string ?? String.Empty))
            {
                e.CancelCommand();
            }
        }

        private bool IsAccepted(string input)
        {
            string text = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, input);
            return String.IsNullOrEmpty(Mask) || Regex.IsMatch(text, "^(?:" + Mask + ")$");
        }
    }
}
