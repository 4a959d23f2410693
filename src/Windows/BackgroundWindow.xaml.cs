/*
 * Dialog for picking a background for the Background object it is given. It shows that object as
 * current in the Backgrounds control. Whenever the control reports a change, it copies the chosen
 * image and color into the same object. The caller's object is therefore already changed before OK
 * or Cancel is pressed, and DialogResult only records which button closed the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelriTra.WorshipManager.Windows
{
    /// <summary>
    /// Interaction logic for BackgroundWindow.xaml
    /// </summary>
    public partial class BackgroundWindow : Window
    {
        private Background _background;
        public BackgroundWindow(Background Background)
        {
            InitializeComponent();

            _background = Background;
            
            this.Backgrounds.SetCurrentBackground(_background);
            this.Backgrounds.OnCurrentBackgroundChanged += new EventHandler(Backgrounds_OnCurrentBackgroundChanged);
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Backgrounds_OnCurrentBackgroundChanged(object sender, EventArgs e)
        {
            // The sender must be a Background or the cast throws; a null sender leaves the object
            // untouched.
            Background currentbackground = (Background)sender;
            if (currentbackground != null)
            {
                _background.BackgroundImage = currentbackground.BackgroundImage;
                _background.BackgroundColor = currentbackground.BackgroundColor;
            }
        }
    }
}
