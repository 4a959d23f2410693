/*
 * Edits one song in a dialog. The constructor binds the song to the grid and the rich text box,
 * shows it in the preview, and subscribes to background and margin events that copy their values
 * onto the song and refresh the preview. Lyrics typed in the rich text box reach the song's
 * display text, serialized as XAML, only when that box loses focus or on save. Saving pushes
 * pending bindings, asks the song to save itself and closes only on success, and the closing
 * handler reports that outcome as the dialog result.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;

namespace TelriTra.WorshipManager.Windows
{
    /// <summary>
    /// Interaction logic for SongWindow.xaml
    /// </summary>
    public partial class SongWindow : Window
    {
        private Song _song;
        /// <summary>
        /// Stays false unless Save succeeded, so closing the window any other way reports false.
        /// </summary>
        bool returnValue = false;
        public SongWindow(Song Song)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            _song = Song;

            InitializeComponent();

            //setup the data context for the window
            MainGrid.DataContext = _song;

            //setup the window title
            if (_song.ID == -1)
            {
                this.Title = "New song";
            }
            else
            {
                this.Title = "Edit song [" + _song.Title + "]";
            }

            // The box edits the song's FlowDocument directly, but DisplayText changes only through
            // the LostFocus handler.
            richTextBoxDisplayText.Document = _song.FlowDocument;

            PreviewDisplay.DisplayControl.SetCurrentItem(_song, 1);

            Backgrounds.SetCurrentBackground(new Background(_song.BackgroundImage, _song.BackgroundColor));
            // Subscribing after the initial set keeps that set from being routed back into the
            // handler, even if it raises the event.
            Backgrounds.OnCurrentBackgroundChanged += new EventHandler(Backgrounds_OnCurrentBackgroundChanged);

            PreviewDisplay.DisplayControl.OnMarginChanged += new EventHandler(DisplayControl_OnMarginChanged);
            Mouse.OverrideCursor = null;
        }

        private void DisplayControl_OnMarginChanged(object sender, EventArgs e)
        {
            // The sender carries the margin in preview pixels; dividing by Ratio converts to song
            // units and the int cast truncates, e.g. Left 30 at ratio 0.4 gives 75, and 10 at 0.3
            // gives 33.
            Thickness t = (Thickness)sender;
            double r = PreviewDisplay.DisplayControl.Ratio;
            _song.MarginLeft = (int)(t.Left / r);
            _song.MarginRight = (int)(t.Right / r);
            _song.MarginTop = (int)(t.Top / r);
            _song.MarginBottom = (int)(t.Bottom / r);
            // The text boxes show the same truncated values stored on the song.
            MarginLeft.Text = ((int)(t.Left / r)).ToString();
            MarginRight.Text = ((int)(t.Right / r)).ToString();
            MarginTop.Text = ((int)(t.Top / r)).ToString();
            MarginBottom.Text = ((int)(t.Bottom / r)).ToString();

            PreviewDisplay.DisplayControl.SetCurrentItem(_song, 1);
        }

        private void Backgrounds_OnCurrentBackgroundChanged(object sender, EventArgs e)
        {
            // A null sender leaves the song's background unchanged.
            if (sender != null)
            {
                Background   bg = (Background)sender;
                _song.BackgroundColor = bg.BackgroundColor;
                _song.BackgroundImage = bg.BackgroundImage;

                UpdateDisplay();
            }
        }

        private void SetupPreview()
        {
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            //need to make sure the title text box and the lyrics are updated as they are only stored on LostFocus() and won't update otherwise on a shortcut focus key
            textBoxTitle.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // The same goes for any other box that still has focus, such as the author.
            TextBox focusedBox = FocusManager.GetFocusedElement(this) as TextBox;
            // Unbound text boxes have no binding expression, so they are skipped.
            if (focusedBox != null && focusedBox.GetBindingExpression(TextBox.TextProperty) != null)
            {
                focusedBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
            // Serializes lyrics still being typed, since the box has not lost focus yet.
            richTextBoxDisplayText_LostFocus(sender, e);

            // On false the window stays open so the user can correct and retry.
            returnValue = _song.Save();

            if (returnValue == true)
            {
                this.Close();
            }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            returnValue = false;

            this.Close();
        }

        private void richTextBoxDisplayText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter inserts a line break, so new paragraphs come only from the Insert Page button.
            if (e.Key == Key.Return)
            {
                richTextBoxDisplayText.CaretPosition = richTextBoxDisplayText.CaretPosition.InsertLineBreak();
                e.Handled = true;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close, so DialogResult always mirrors returnValue.
            this.DialogResult = returnValue;
        }

        private void UpdateDisplay()
        {
            // Guards against refreshing while PreviewDisplay is not set.
            if (PreviewDisplay != null)
            {
                PreviewDisplay.DisplayControl.SetCurrentItem(_song, 1);
            }
        }

        private void generic_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            UpdateDisplay();
        }

        private void buttonInsertPage_Click(object sender, RoutedEventArgs e)
        {
            richTextBoxDisplayText.CaretPosition = richTextBoxDisplayText.CaretPosition.InsertParagraphBreak();
        }

        private void richTextBoxDisplayText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Covers the whole document, from start to end, saved as XAML and decoded as UTF-8.
            TextRange textRange = new TextRange(richTextBoxDisplayText.Document.ContentStart, richTextBoxDisplayText.Document.ContentEnd);
            MemoryStream ms = new MemoryStream();
            textRange.Save(ms, System.Windows.DataFormats.Xaml);
            _song.DisplayText = System.Text.Encoding.UTF8.GetString(ms.ToArray());

            UpdateDisplay();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(textBoxTitle);

            // The preview starts with its margin resize handles shown.
            ShowMargins.IsChecked = true;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            PreviewDisplay.DisplayControl.ShowResize = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            PreviewDisplay.DisplayControl.ShowResize = false;
        }
    }
}
