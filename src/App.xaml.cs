/*
 * Starts the application by running a license check and then opening the main window, which is
 * kept in a static field so other code, such as the drag-and-drop handler, can reach it through
 * App.mainWindow.
 */
using System;
using System.Linq;
using System.Windows;
using System.Text;
using TelriTra.WorshipManager.Windows;


namespace TelriTra.WorshipManager {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        public static MainWindow mainWindow;

        private void OnApplicationStartup(object sender, StartupEventArgs args) {
            try {
                LocalLicenseManager local = new LocalLicenseManager();
                // If CheckLicense throws, the flag keeps its starting value of true from
                // GlobalVars, and startup continues after the message box.
                GlobalVars.global_DemoLicense = local.CheckLicense();
                local = null;
            } catch (Exception e) {
                // Tell the user that no valid license was found
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append(e.Message);
                strBuilder.Append("\n\n");
                strBuilder.Append("A valid license could not be found or your license has expired.\n");
                strBuilder.Append(" Contact the vendor to obtain a proper license for this product.");

                MessageBox.Show(strBuilder.ToString(), "Invalid License", MessageBoxButton.OK,
                    MessageBoxImage.Hand, MessageBoxResult.OK);
            }
            // Runs whether or not the license check succeeded.
            mainWindow = new MainWindow();
            mainWindow.Show();
        }
    }
}
