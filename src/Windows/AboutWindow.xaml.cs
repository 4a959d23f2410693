using System.Windows;
using System.Reflection;

namespace TelriTra.WorshipManager.Windows
{
  /// <summary>
  /// Interaction logic for AboutWindow.xaml
  /// </summary>
  public partial class AboutWindow : Window
  {
    public AboutWindow()
    {
      // This must run first, because it creates the named text elements that the next lines set.
      InitializeComponent();
      this.Version.Text = "Version: " + GlobalVars.global_AppVersion;
      this.AppTitle.Text = ((AssemblyTitleAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0]).Title;
      this.Copyright.Text = "Copyright: " + ((AssemblyCopyrightAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
    }
  }
}
