/*
 * Resizes the inner DisplayControl to the largest rectangle that fits inside this control while
 * keeping the selected monitor's aspect ratio.
 */
using System.Windows;
using System.Windows.Controls;
using Screen = System.Windows.Forms.Screen;

namespace TelriTra.WorshipManager.Controls
{
    /// <summary>
    /// Interaction logic for DisplayContainer.xaml
    /// </summary>
    public partial class DisplayContainer : UserControl
    {
        public DisplayContainer()
        {
            InitializeComponent();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A NaN width skips the resize, so DisplayControl keeps its current size.
            if (!double.IsNaN(e.NewSize.Width))
            {
                // The smaller of the two ratios keeps both sides inside the container: for 960x600
                // on a 1920x1080 monitor, min(0.5, 0.556) gives 960x540.
                double scale = System.Math.Min(e.NewSize.Width / Screen.AllScreens[GlobalVars.global_MonitorIndex].Bounds.Width,
                                              e.NewSize.Height / Screen.AllScreens[GlobalVars.global_MonitorIndex].Bounds.Height);
                double width = Screen.AllScreens[GlobalVars.global_MonitorIndex].Bounds.Width * scale;
                double height = Screen.AllScreens[GlobalVars.global_MonitorIndex].Bounds.Height * scale;
                this.DisplayControl.Width = width;
                this.DisplayControl.Height = height;
            }
        }
    }
}
