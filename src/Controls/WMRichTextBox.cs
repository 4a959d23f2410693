using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace TelriTra.WorshipManager.Controls
{
    /// <summary>
    /// Rich text box whose paste command inserts only plain text from the clipboard and never
    /// formatted content.
    /// </summary>
    class WMRichTextBox : RichTextBox
    {
        //
        // WMRichTextBox (constructor)
        // ..........................................................................
        static WMRichTextBox()
        {
            // Override the paste function so that the text will
            // be pasted unformatted
            CommandManager.RegisterClassCommandBinding(
                typeof(WMRichTextBox),
                new CommandBinding(
                    ApplicationCommands.Paste,
                    new ExecutedRoutedEventHandler(OnPaste),
                    new CanExecuteRoutedEventHandler(OnCanExecutePaste)));
        }

        public WMRichTextBox(): base(){}


        private static void OnPaste(object sender, ExecutedRoutedEventArgs e)
        {
            var rtb = (WMRichTextBox)sender;

            if (Clipboard.ContainsText()) //only handling text, here; you can use other overloads for images, etc.
            {
                string txt = Clipboard.GetText(TextDataFormat.UnicodeText); //get copied text
                // Each CRLF pair becomes a single CR, so "a\r\nb" is inserted as "a\rb".
                txt = txt.Replace(Environment.NewLine, "\r"); // replace linebreaks with carriage return
                rtb.Selection.Text = txt;
            }
            // Marked handled even when the clipboard holds no text, so the default formatted paste
            // never runs.
            e.Handled = true;
        }

        private static void OnCanExecutePaste(object target, CanExecuteRoutedEventArgs args)
        {
            var rtb = (WMRichTextBox)target;

            //disable pasting if disabled or readonly
            args.CanExecute = rtb.IsEnabled && !rtb.IsReadOnly && Clipboard.ContainsText();
        }
    }
}
