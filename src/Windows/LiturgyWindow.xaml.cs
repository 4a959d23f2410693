/*
 * Edit dialog for one Liturgy: the grid is bound to it, its flow document is loaded into a rich
 * text box, and a preview control renders it. Margin drags in the preview and background picks
 * write straight back into the liturgy and re-render the preview. The rich text is serialized to
 * XAML into DisplayText whenever the editor loses focus and again before saving. Save closes the
 * window only on success, and Closing turns the stored outcome into DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls;
using System.IO;
using System.Text;

namespace TelriTra.WorshipManager.Windows
{
    /// <summary>
    /// Interaction logic for LiturgyWindow.xaml
    /// </summary>
    public partial class LiturgyWindow 
    {
        /// <summary>
        /// Outcome reported as DialogResult on close; it becomes true only after Save succeeds.
        /// </summary>
        private bool returnValue;

        private Liturgy _liturgy;

        #region Constructors

        /// <summary>
        /// The wait cursor covers InitializeComponent and the preview setup. Both handlers are
        /// attached after the initial background is set, so setting it never runs
        /// Backgrounds_OnCurrentBackgroundChanged.
        /// </summary>
        public LiturgyWindow(Liturgy Liturgy)
        {
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

            this._liturgy = Liturgy;
            InitializeComponent();

            this.MainGrid.DataContext = _liturgy;

            // An ID of -1 marks a liturgy not yet stored, which picks the window title.
            if (this._liturgy.ID == -1)
            {
                this.Title = "New liturgy";
            }
            else
            {
                this.Title = "Edit liturgy [" + this._liturgy.Title + "]";
            }

            this.richTextBoxDisplayText.Document = _liturgy.FlowDocument;

            this.PreviewDisplay.DisplayControl.SetCurrentItem(this._liturgy, 1);
            this.PreviewDisplay.DisplayControl.ShowResize = true;

            this.Backgrounds.SetCurrentBackground(new Background(this._liturgy.BackgroundImage, this._liturgy.BackgroundColor));

            this.Backgrounds.OnCurrentBackgroundChanged += new EventHandler(Backgrounds_OnCurrentBackgroundChanged);
            this.PreviewDisplay.DisplayControl.OnMarginChanged += new EventHandler(DisplayControl_OnMarginChanged);

            System.Windows.Input.Mouse.OverrideCursor = null;

        }

        /// <summary>
        /// The sender is a Thickness in preview pixels; dividing by Ratio converts it back to
        /// liturgy units, and the int cast truncates. For example, a left margin of 45 at ratio 0.5
        /// gives 90. The model and the four text boxes get the same values before the preview is
        /// redrawn.
        /// </summary>
        void DisplayControl_OnMarginChanged(object sender, EventArgs e)
        {
            Thickness margins = (Thickness)sender;
            
            double ratio = PreviewDisplay.DisplayControl.Ratio;

            _liturgy.MarginLeft = (int)(margins.Left / ratio);
            _liturgy.MarginRight = (int)(margins.Right / ratio);
            _liturgy.MarginTop = (int)(margins.Top / ratio);
            _liturgy.MarginBottom = (int)(margins.Bottom / ratio);

            MarginLeft.Text = ((int)(margins.Left / ratio)).ToString();
            MarginRight.Text = ((int)(margins.Right / ratio)).ToString();
            MarginTop.Text = ((int)(margins.Top / ratio)).ToString();
            MarginBottom.Text = ((int)(margins.Bottom / ratio)).ToString();

            PreviewDisplay.DisplayControl.SetCurrentItem(this._liturgy, 1);
        }

        void Backgrounds_OnCurrentBackgroundChanged(object sender, EventArgs e)
        {
            // A null sender is ignored and leaves the liturgy unchanged.
            if (sender != null)
            {
                Background bg = (Background)sender;
                this._liturgy.BackgroundColor = bg.BackgroundColor;
                this._liturgy.BackgroundImage = bg.BackgroundImage;
                this.UpdateDisplay();
            }
        }


        #endregion Constructors

        #region Methods

        private void SetupPreview()
        {

        }

        #endregion Methods

        #region Events

        #region Toolbar

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            // The title binding and the text are stored on LostFocus. A toolbar is its own focus
            // scope, so clicking Save leaves focus in the editor, and both are pushed here before
            // saving.
            this.textBoxTitle.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // The same goes for any other box that still has focus, such as the author.
            TextBox focusedBox = FocusManager.GetFocusedElement(this) as TextBox;
            if (focusedBox != null && focusedBox.GetBindingExpression(TextBox.TextProperty) != null)
            {
                focusedBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
            // The rich text box may also still hold focus, so its text is serialized here as well.
            this.richTextBoxDisplayText_LostFocus(sender, e);

            this.returnValue = this._liturgy.Save();

            // On failure the window stays open and returnValue stays false.
            if (returnValue)
                this.Close();
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.returnValue = false;
            this.Close();
        }

        #endregion Toolbar

        private void richTextBoxDisplayText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return inserts a line break inside the current paragraph; new paragraphs come only
            // from buttonInsertPage_Click.
            if (e.Key == Key.Return)
            {
                richTextBoxDisplayText.CaretPosition = richTextBoxDisplayText.CaretPosition.InsertLineBreak();
                e.Handled = true;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any close, including the title bar, reports returnValue, so closing without a
            // successful save yields false.
            this.DialogResult = returnValue;
        }

        private void UpdateDisplay()
        {
            // Refreshes are skipped while PreviewDisplay is still null.
            if (this.PreviewDisplay != null)
            {
                this.PreviewDisplay.DisplayControl.SetCurrentItem(this._liturgy, 1);
            }
        }

        private void generic_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            this.UpdateDisplay();
        }

        private void buttonInsertPage_Click(object sender, RoutedEventArgs e)
        {
            richTextBoxDisplayText.CaretPosition = richTextBoxDisplayText.CaretPosition.InsertParagraphBreak();
        }

        private void richTextBoxDisplayText_LostFocus(object sender, RoutedEventArgs e)
        {
            // The whole document is saved as XAML into memory and decoded as UTF-8 into
            // DisplayText, then the preview is redrawn.
            TextRange tr = new TextRange(richTextBoxDisplayText.Document.ContentStart, richTextBoxDisplayText.Document.ContentEnd);
            MemoryStream ms = new MemoryStream();

            //Save it in XAML format
            tr.Save(ms, DataFormats.Xaml);

            this._liturgy.DisplayText = Encoding.UTF8.GetString(ms.ToArray());

            this.UpdateDisplay();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus starts in the title box, and the margin checkbox is set on.
            Keyboard.Focus(this.textBoxTitle);

            this.ShowMargins.IsChecked = true;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and unchecked states show or hide the preview's resize handles.
            this.PreviewDisplay.DisplayControl.ShowResize = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.PreviewDisplay.DisplayControl.ShowResize = false;
        }



    #endregion Events


    }

}
