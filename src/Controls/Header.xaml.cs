/*
 * Wraps a header bar whose text, colours and image are set through properties that forward to
 * named elements from the XAML part of the class. Text, StartColour, EndColour and Foreground are
 * dependency properties, so they can be bound or styled. Each has a static change callback that
 * copies the new value onto its element. Image is a plain property that writes straight to
 * headerImage.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelriTra.WorshipManager.Controls
{
    /// <summary>
    /// Interaction logic for Header.xaml
    /// </summary>
    public partial class Header : UserControl
    {
        public Header()
        {
            InitializeComponent();
        }

        public string Text {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Writes one path to all three image states of headerImage, so the picture stays the same
        /// on hover and press. The getter reads back ImageDown, which after a set equals the other
        /// two.
        /// </summary>
        public string Image {
            get {
                return headerImage.ImageDown;
            }
            set {
                headerImage.ImageDown = value;
                headerImage.ImageNormal = value;
                headerImage.ImageOver = value;
            }
        }

        public Color StartColour {
            get { return (Color)GetValue(StartColourProperty); }
            set { SetValue(StartColourProperty, value); }
        }
        public Color EndColour {
            get { return (Color)GetValue(EndColourProperty); }
            set { SetValue(EndColourProperty, value); }
        }
        /// <summary>
        /// This property is declared as a Color rather than a Brush, so it hides the Foreground
        /// inherited from Control. The callback wraps each new value in a fresh SolidColorBrush for
        /// HeaderText.
        /// </summary>
        public Color Foreground {
            get { return (Color)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        /// <summary>
        /// No default value is given, so each callback runs only once a value differing from the
        /// type's default is set. Until then the named elements keep whatever the XAML assigned.
        /// </summary>
        public static readonly DependencyProperty StartColourProperty =
            DependencyProperty.Register("StartColour", typeof(Color), typeof(Header), new PropertyMetadata(new PropertyChangedCallback(StartColourChanged)));
        private static void StartColourChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var d = (Header)obj;
            d.startColour.Color = (Color)e.NewValue;
        }
        public static readonly DependencyProperty EndColourProperty =
            DependencyProperty.Register("EndColour", typeof(Color), typeof(Header), new PropertyMetadata(new PropertyChangedCallback(EndColourChanged)));
        private static void EndColourChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var d = (Header)obj;
            d.endColour.Color = (Color)e.NewValue;
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(Header), new PropertyMetadata(new PropertyChangedCallback(TextChanged)));
        private static void TextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var d = (Header)obj;
            d.HeaderText.Text = (string)e.NewValue;
        }
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Color), typeof(Header), new PropertyMetadata(new PropertyChangedCallback(ForegroundChanged)));
        private static void ForegroundChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var d = (Header)obj;
            d.HeaderText.Foreground = new SolidColorBrush((Color)e.NewValue);
        }
    }
}
