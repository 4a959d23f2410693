/*
 * Modal dialog for entering a single name, prefilled through the constructor and read back through
 * NameText. OK and Cancel set DialogResult and then close. The Closing handler keeps the window
 * open if OK is pressed with an empty name, and also whenever DialogResult is unset, such as when
 * the title-bar close button is used.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelriTra.WorshipManager.Controls;

namespace TelriTra.WorshipManager.Windows
{
    /// <summary>
    /// Interaction logic for NameWindow.xaml
    /// </summary>
    public partial class NameWindow : Window
    {
        public NameWindow(string NameText)
        {
            InitializeComponent();
            this.textBoxName.Text = NameText;
        }
        public string NameText
        {
            get { return this.textBoxName.Text; }
            set { this.textBoxName.Text = value; }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
        private void nameWindow_Closing(object sender, CancelEventArgs e)
        {
            // Only an OK with an empty name is refused; Cancel may close with any text.
            if (this.textBoxName.Text.Length == 0)
            {
                if (this.DialogResult == true)
                {
                    MessageBox.Show("You must enter a name", GlobalVars.global_AppName);
                    e.Cancel = true;
                    return;
                }
            }
            if (!this.DialogResult.HasValue)
            {
                e.Cancel = true;
            }
        }
        private void nameWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the caret in the name box so the user can type at once.
            Keyboard.Focus(textBoxName); 
        } 
    }
}
