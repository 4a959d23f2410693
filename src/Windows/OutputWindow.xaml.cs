/*
 * Window that hosts the live DisplayControl. It maximizes when loaded, lets callers get or replace
 * the control, and has a button that moves focus back to the main window.
 */
using System.Windows;
using System.Windows.Controls;

using TelriTra.WorshipManager.Controls;

namespace TelriTra.WorshipManager.Windows
{
    /// <summary>
    /// Interaction logic for OutputWindow.xaml
    /// </summary>
    public partial class OutputWindow : Window
    {
        
        public OutputWindow()
        {
            InitializeComponent();

            // Runs after InitializeComponent because DisplayContainer exists only once the XAML
            // has loaded. Without it the control would behave as a preview.
            DisplayContainer.DisplayControl.IsPreview = false;
        }

        public DisplayControl Display
        {
            get { return DisplayContainer.DisplayControl; }
            set { DisplayContainer.DisplayControl = value; }
        }

        private void buttonShowMain_Click(object sender, RoutedEventArgs e)
        {
            App.mainWindow.Focus();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Maximized;
        }
    }
}
