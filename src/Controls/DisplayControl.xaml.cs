/*
 * Shows a schedule item's flow document laid out at the projector monitor's pixel width and scaled
 * down to fit this control, with its background, text effect and footer. SetCurrentItem stores the
 * item, sizes and pads the document, picks the effect, then calls RefreshItem to apply the
 * background and fonts. SetSize runs from the constructor and on every SizeChanged. It computes
 * _ratio, which drives the viewer zoom, the footer and demo-message transforms and the margin
 * sizer. On Loaded a ResizingAdorner is attached to the margin sizer, and its margin changes are
 * re-raised as OnMarginChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Resources;
using Screen = System.Windows.Forms.Screen;

namespace TelriTra.WorshipManager.Controls
{
    /// <summary>
    /// Interaction logic for DisplayControl.xaml
    /// </summary>
    public partial class DisplayControl : UserControl
    {
        /// <summary>
        /// Null until the first SetCurrentItem; RefreshItem and SetSize skip item-dependent work
        /// while it is null.
        /// </summary>
        private ScheduleItemBase _currentItem;
        private bool _showresize = false;
        private bool _multiMonitor = true;
        private bool _ispreview = true;
        /// <summary>
        /// Scale from monitor pixels to this control, set only by SetSize; it stays 0 until a size
        /// with a non-NaN width arrives.
        /// </summary>
        private double _ratio;
        /// <summary>
        /// Page passed with the last item; it is stored and exposed, but not used for display here.
        /// </summary>
        private int _defaultpage = 1;
        private string _monitormessage = "";

        private AdornerLayer adornerLayer;
        public event EventHandler OnCurrentItemChanged;
        public event EventHandler OnMarginChanged;
        public event EventHandler OnBeforeCurrentItemChanged;
        public DisplayControl()
        {
            InitializeComponent();
            this.SizeChanged += new SizeChangedEventHandler(Display_SizeChanged);

            // Width and Height are NaN unless set explicitly, in which case SetSize does nothing
            // and _ratio waits for the first SizeChanged.
            SetSize(new System.Windows.Size(this.Width, this.Height));
            
            this.Background = new System.Windows.Media.SolidColorBrush(GlobalVars.global_FilterColor);
            if (GlobalVars.global_FilterImagePath.Length > 0)
            {
                backImage.Source = GlobalVars.global_FilterImage;
            }
        }
        public bool IsPreview
        {
            get { return _ispreview; }
            // Under a demo licence, switching to non-preview shows the five demo messages; setting
            // it back to true does not hide them.
            set 
            { 
                _ispreview = value;
                if (GlobalVars.global_DemoLicense && !_ispreview)
                {
                    this.DemoMessage1.Visibility = System.Windows.Visibility.Visible;
                    this.DemoMessage2.Visibility = System.Windows.Visibility.Visible;
                    this.DemoMessage3.Visibility = System.Windows.Visibility.Visible;
                    this.DemoMessage4.Visibility = System.Windows.Visibility.Visible;
                    this.DemoMessage5.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        public bool ShowResize
        {
            get { return _showresize; }
            set { 
                _showresize = value;
                if (_showresize)
                    this.marginSizer.Visibility = Visibility.Visible;
                else
                    this.marginSizer.Visibility = Visibility.Hidden;
            }
        }
        public double Ratio
        {
            get { return _ratio; }
        }
        /// <summary>
        /// An empty string collapses the message, and any other text shows it; Length is read
        /// directly, so null is not handled.
        /// </summary>
        public string WarningMessage
        {
            get { return _monitormessage; }
            set 
            { 
                _monitormessage = value;
                if (_monitormessage.Length == 0)
                    this.MonitorMessage.Visibility = Visibility.Collapsed;
                else
                    this.MonitorMessage.Visibility = Visibility.Visible;
                this.MonitorMessage.Text = _monitormessage;
            }
        }
        public int DefaultPage
        {
            get { return this._defaultpage; }
        }
        public ScheduleItemBase CurrentItem
        {
            get { return _currentItem; }
        }
        /// <summary>
        /// Shares the MonitorMessage element with WarningMessage, so whichever setter runs last
        /// decides its visibility.
        /// </summary>
        public bool MultiMonitor
        {
            get { return _multiMonitor; }
            set
            {
                _multiMonitor = value;
                if (_multiMonitor)
                    this.MonitorMessage.Visibility = Visibility.Hidden;
                else
                    this.MonitorMessage.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Applies the current item's background and text formatting to the given document; it does
        /// nothing if no item is set yet.
        /// </summary>
        public void RefreshItem(FlowDocument document)
        {
            if (_currentItem != null)
            {
                // BackgroundImage is used as a URI; if the image cannot be created, the solid
                // BackgroundColor fill is shown instead.
                if (_currentItem.BackgroundImage.Length > 0)
                {
                    try
                    {
                        this.contentBackground.Source = new BitmapImage(new Uri(_currentItem.BackgroundImage));
                    }
                    catch (Exception)
                    {
                        this.contentBackground.Source = null;
                        this.contentBackgroundColor.Fill = new System.Windows.Media.SolidColorBrush(_currentItem.BackgroundColor);
                    }
                }
                else
                {
                    this.contentBackground.Source = null;
                    this.contentBackgroundColor.Fill = new System.Windows.Media.SolidColorBrush(_currentItem.BackgroundColor);
                }

                // Only top-level blocks are set; nested blocks take these values through
                // inheritance unless they set their own.
                foreach (Block b in document.Blocks)
                {
                    b.FontSize = _currentItem.FontSize;
                    b.FontFamily = _currentItem.FontFamily;
                    b.BorderThickness = new Thickness(0);
                    b.Foreground = new System.Windows.Media.SolidColorBrush(_currentItem.ForeColor);
                }
            }
        }
        /// <summary>
        /// A null Item is ignored and no events fire; OnBeforeCurrentItemChanged is raised while
        /// the old item is still current, and OnCurrentItemChanged after the new one is displayed.
        /// </summary>
        public void SetCurrentItem(ScheduleItemBase Item, int DefaultPage)
        {
            if (Item != null)
            {
                if (OnBeforeCurrentItemChanged != null)
                    OnBeforeCurrentItemChanged(this, EventArgs.Empty);

                _currentItem = Item;
                this._defaultpage = DefaultPage;

                FlowDocument doc = _currentItem.FlowDocument;
                
                // Page and column width equal the monitor's pixel width, so text wraps as it would
                // full-screen and fits in one column; SetSize's zoom then shrinks it, e.g. a
                // 1920-wide monitor in a 480-wide control gives zoom 25.
                doc.PageWidth = Screen.AllScreens[GlobalVars.global_MonitorIndex].Bounds.Width;
                doc.PagePadding = new System.Windows.Thickness(_currentItem.MarginLeft, _currentItem.MarginTop, _currentItem.MarginRight, _currentItem.MarginBottom);
                doc.ColumnWidth = Screen.AllScreens[GlobalVars.global_MonitorIndex].Bounds.Width;
                // The sizer is repositioned here only while ShowResize is on; SetSize repositions
                // it regardless.
                if (this._showresize)
                {
                    this.marginSizer.Margin = new System.Windows.Thickness(_ratio*_currentItem.MarginLeft, _ratio*_currentItem.MarginTop, _ratio*_currentItem.MarginRight, _ratio*_currentItem.MarginBottom);
                }                    

                // Any style other than Shadow or Outline removes the effect.
                switch (_currentItem.TextStyle)
                {
                    case TextStyleEnum.Shadow:
                        this.AddShadow();
                        break;
                    case TextStyleEnum.Outline:
                        this.AddOutline();
                        break;
                    case TextStyleEnum.Normal:
                        this.AddNormal();
                        break;
                    default:
                        AddNormal();
                        break;
                }

                this.pageViewer.Document = doc;
                RefreshItem(doc);
                Footer.Text = _currentItem.Footer;
                if (OnCurrentItemChanged != null)
                    OnCurrentItemChanged(this, EventArgs.Empty);
            }
        }
        public ScheduleItemBase GetCurrentItem()
        {
            return _currentItem;
        }
        private void Display_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetSize(e.NewSize);
        }
        /// <summary>
        /// _ratio is the smaller of the width and height scales, so the whole monitor area fits
        /// inside the control. For example, with a 1920x1080 monitor, an 800x450 control gives
        /// min(0.4167, 0.4167) = 0.4167, and an 800x300 control gives min(0.4167, 0.2778) = 0.2778,
        /// so the zoom is 27.78.
        /// </summary>
        public void SetSize(System.Windows.Size NewSize)
        {
            // Only the width is tested for NaN.
            if (!(Double.IsNaN(NewSize.Width)))
            {
                _ratio = System.Math.Min(NewSize.Width / Screen.AllScreens[GlobalVars.global_MonitorIndex].Bounds.Width, NewSize.Height / Screen.AllScreens[GlobalVars.global_MonitorIndex].Bounds.Height);
                if (_currentItem != null)
                {
                    this.marginSizer.Margin = new System.Windows.Thickness(_ratio * _currentItem.MarginLeft, _ratio * _currentItem.MarginTop, _ratio * _currentItem.MarginRight, _ratio * _currentItem.MarginBottom);
                }
                double z = _ratio * 100;
                // A zero size gives zoom 0, which is skipped, leaving the previous zoom in place.
                if (z>0)
                    this.pageViewer.Zoom = z;
                // One ScaleTransform with its origin at the top left is shared by the footer and
                // the demo messages.
                ScaleTransform s = new ScaleTransform(_ratio, _ratio, 0, 0);
                this.Footer.RenderTransform = s;
                if (GlobalVars.global_DemoLicense)
                {
                    this.DemoMessage1.RenderTransform = s;
                    this.DemoMessage2.RenderTransform = s;
                    this.DemoMessage3.RenderTransform = s;
                    this.DemoMessage4.RenderTransform = s;
                    this.DemoMessage5.RenderTransform = s;
                }
            }
        }

        /// <summary>
        /// Reads _currentItem, so it needs an item to be set; the shadow is a 3 px offset at 320
        /// degrees in the item's shadow colour.
        /// </summary>
        public void AddShadow()
        {

            DropShadowEffect shadow = new DropShadowEffect();
            shadow.Color = _currentItem.ShadowColor;
            shadow.Direction = 320;
            shadow.ShadowDepth = 3;
            shadow.Opacity = 1;
            this.pageViewer.Effect = shadow;
        }
        /// <summary>
        /// A depth of 0 with blur 10 puts an even glow around the glyphs in the outline colour; at
        /// depth 0 the Direction has no visible effect.
        /// </summary>
        public void AddOutline()
        {
            DropShadowEffect shadow = new DropShadowEffect();
            shadow.Color = _currentItem.OutlineColor;
            shadow.Direction = 5;
            shadow.ShadowDepth = 0;
            shadow.BlurRadius = 10;
            shadow.Opacity = 1;
            this.pageViewer.Effect = shadow;
        }
        public void AddNormal()
        {
            this.pageViewer.Effect = null;
        }
        /// <summary>
        /// Toggles visibility: if the viewer is fully opaque, four elements fade from 1 to 0 over
        /// one second; otherwise they fade from 0 to 1. Only pageViewer's opacity is checked, so a
        /// call made mid-fade (for example at 0.5) starts from 0 and fades in.
        /// </summary>
        public void Fade()
        {
            double from = 0;
            double to = 1;
            if (pageViewer.Opacity == 1) { from = 1; to = 0; }

            Storyboard storyboard = new Storyboard();
            TimeSpan duration = new TimeSpan(0, 0, 1);
            DoubleAnimation animation = new DoubleAnimation();
            DoubleAnimation animation2;
            DoubleAnimation animation3;
            DoubleAnimation animation4;
            animation.From = from;
            animation.To = to;
            animation.Duration = new Duration(duration);
            // Each element needs its own timeline, because the target name and property are
            // attached to the timeline object itself.
            animation2 = animation.Clone();
            animation3 = animation.Clone();
            animation4 = animation.Clone();
            Storyboard.SetTargetName(animation, pageViewer.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Control.OpacityProperty));
            storyboard.Children.Add(animation);
            Storyboard.SetTargetName(animation2, Footer.Name);
            Storyboard.SetTargetProperty(animation2, new PropertyPath(Control.OpacityProperty));
            storyboard.Children.Add(animation2);
            Storyboard.SetTargetName(animation3, contentBackground.Name);
            Storyboard.SetTargetProperty(animation3, new PropertyPath(Control.OpacityProperty));
            storyboard.Children.Add(animation3);
            Storyboard.SetTargetName(animation4, contentBackgroundColor.Name);
            Storyboard.SetTargetProperty(animation4, new PropertyPath(Control.OpacityProperty));
            storyboard.Children.Add(animation4);
            // Begin(this) resolves the target names in this control's name scope. By default the
            // end value is held, so the next call reads the final opacity.
            storyboard.Begin(this);

        }

        /// <summary>
        /// Waits 5 seconds, then fades the footer from 1 to 0 over 2 seconds; it stays at 0 until
        /// another animation, such as Fade, takes over the footer's opacity.
        /// </summary>
        public void FadeFooter()
        {
            Storyboard storyboard = new Storyboard();
            TimeSpan duration = new TimeSpan(0, 0, 2);
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 1;
            animation.To = 0;
            animation.Duration = new Duration(duration);
            animation.BeginTime = new TimeSpan(0,0,5);
            Storyboard.SetTargetName(animation, Footer.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Control.OpacityProperty));
            storyboard.Children.Add(animation);

            storyboard.Begin(this);

        }

        private void userControl_Loaded(object sender, RoutedEventArgs e)
        {
            adornerLayer = this.adornerDecorator.AdornerLayer;
            ResizingAdorner sizeAdorner = new ResizingAdorner(marginSizer);
            adornerLayer.Add(sizeAdorner);
            // The scale is captured once, at load time; later _ratio changes from SetSize are not
            // passed to the adorner.
            sizeAdorner.Scale = _ratio;
            sizeAdorner.OnMarginChanged += new EventHandler(sizer_OnMarginChanged);
        }
        /// <summary>
        /// The sizer margin is passed as the sender, in scaled control units; dividing by Ratio
        /// turns it back into monitor pixels, e.g. 20 at ratio 0.25 is 80.
        /// </summary>
        private void sizer_OnMarginChanged(object sender, EventArgs e)
        {
            if (OnMarginChanged != null)
                OnMarginChanged(this.marginSizer.Margin, EventArgs.Empty);
        }
    }
}
