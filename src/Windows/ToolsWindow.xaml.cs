/*
 * Loads the global settings into the Options dialog and writes them back only on OK. The text
 * settings go to text boxes, and the filter image and colour sit on a plain ScheduleItemBase that
 * is General's data context. Each kind's display defaults are held on a new Song, Bible or Liturgy
 * item shown in its own content area. On OK, everything is copied back into GlobalVars, with one
 * Store call per kind, and then saved; Cancel leaves GlobalVars as it was.
 */
using System.Windows;
using System.Windows.Media;

namespace TelriTra.WorshipManager.Windows
{
    /// <summary>
    /// The Options dialog: edits the settings that GlobalVars.SaveGlobalVariables writes to
    /// Custom.config. Each kind's display defaults are edited on an item filled from them.
    /// </summary>
    public partial class ToolsWindow : Window
    {
        /// <summary>
        /// Only BackgroundImage and BackgroundColor of this item are read or written here; its
        /// other values are the Songs defaults that the base constructor applies.
        /// </summary>
        private ScheduleItemBase _projector = new ScheduleItemBase();
        /// <summary>
        /// Typed as ScheduleItemBase so that Store can take any of the three items.
        /// </summary>
        private ScheduleItemBase _songs = new Song();
        private ScheduleItemBase _bible = new Bible();
        private ScheduleItemBase _liturgy = new Liturgy();

        public ToolsWindow()
        {
            InitializeComponent();

            SchedulePath.Text = GlobalVars.global_SchedulePath;
            CCLNumber.Text = GlobalVars.global_CCLNumber;
            BibleDefault.Text = GlobalVars.global_BibleDefault;
            // The filter image and colour ride on the item's background members, which General
            // reaches through its data context.
            _projector.BackgroundImage = GlobalVars.global_FilterImagePath;
            _projector.BackgroundColor = GlobalVars.global_FilterColor;
            General.DataContext = _projector;

            // Nothing reaches GlobalVars before OK, so closing any other way loses these items'
            // values.
            SongsDefaults.Content = _songs;
            BibleDefaults.Content = _bible;
            LiturgyDefaults.Content = _liturgy;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            GlobalVars.global_SchedulePath = SchedulePath.Text;
            GlobalVars.global_CCLNumber = CCLNumber.Text;
            GlobalVars.global_BibleDefault = BibleDefault.Text;
            GlobalVars.global_FilterImagePath = _projector.BackgroundImage;
            GlobalVars.global_FilterColor = _projector.BackgroundColor;

            // Each Store call writes thirteen fields for one kind, and the ref arguments must
            // follow the parameter order: several of them share a type, so a swap would still
            // compile.
            Store(_songs, ref GlobalVars.global_SongsBackground, ref GlobalVars.global_SongsBackgroundColor,
                ref GlobalVars.global_SongsTextStyle, ref GlobalVars.global_SongsTextAlign,
                ref GlobalVars.global_SongsForeColor, ref GlobalVars.global_SongsOutlineColor, ref GlobalVars.global_SongsShadowColor,
                ref GlobalVars.global_SongsFontFamily, ref GlobalVars.global_SongsFontSize,
                ref GlobalVars.global_SongsMonitorMarginLeft, ref GlobalVars.global_SongsMonitorMarginRight,
                ref GlobalVars.global_SongsMonitorMarginTop, ref GlobalVars.global_SongsMonitorMarginBottom);
            Store(_bible, ref GlobalVars.global_BibleBackground, ref GlobalVars.global_BibleBackgroundColor,
                ref GlobalVars.global_BibleTextStyle, ref GlobalVars.global_BibleTextAlign,
                ref GlobalVars.global_BibleForeColor, ref GlobalVars.global_BibleOutlineColor, ref GlobalVars.global_BibleShadowColor,
                ref GlobalVars.global_BibleFontFamily, ref GlobalVars.global_BibleFontSize,
                ref GlobalVars.global_BibleMonitorMarginLeft, ref GlobalVars.global_BibleMonitorMarginRight,
                ref GlobalVars.global_BibleMonitorMarginTop, ref GlobalVars.global_BibleMonitorMarginBottom);
            Store(_liturgy, ref GlobalVars.global_LiturgyBackground, ref GlobalVars.global_LiturgyBackgroundColor,
                ref GlobalVars.global_LiturgyTextStyle, ref GlobalVars.global_LiturgyTextAlign,
                ref GlobalVars.global_LiturgyForeColor, ref GlobalVars.global_LiturgyOutlineColor, ref GlobalVars.global_LiturgyShadowColor,
                ref GlobalVars.global_LiturgyFontFamily, ref GlobalVars.global_LiturgyFontSize,
                ref GlobalVars.global_LiturgyMonitorMarginLeft, ref GlobalVars.global_LiturgyMonitorMarginRight,
                ref GlobalVars.global_LiturgyMonitorMarginTop, ref GlobalVars.global_LiturgyMonitorMarginBottom);

            // Saving comes after all the copies so that the file gets the new values; setting
            // DialogResult to true then closes the dialog as OK.
            GlobalVars.SaveGlobalVariables();
            this.DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes with false; the edited items are dropped and GlobalVars keeps its old values.
            this.DialogResult = false;
        }

        /// <summary>
        /// Copies one kind's edited defaults back into its GlobalVars fields.
        /// </summary>
        private static void Store(ScheduleItemBase item, ref string background, ref Color backgroundColor,
            ref TextStyleEnum textStyle, ref TextAlignment textAlign,
            ref Color foreColor, ref Color outlineColor, ref Color shadowColor,
            ref FontFamily fontFamily, ref int fontSize,
            ref int marginLeft, ref int marginRight, ref int marginTop, ref int marginBottom)
        {
            // VerticalTextAlign and the item's text members are not copied; only these thirteen
            // look values go back.
            background = item.BackgroundImage;
            backgroundColor = item.BackgroundColor;
            textStyle = item.TextStyle;
            textAlign = item.TextAlign;
            foreColor = item.ForeColor;
            outlineColor = item.OutlineColor;
            shadowColor = item.ShadowColor;
            fontFamily = item.FontFamily;
            fontSize = item.FontSize;
            marginLeft = item.MarginLeft;
            marginRight = item.MarginRight;
            marginTop = item.MarginTop;
            marginBottom = item.MarginBottom;
        }
    }
}
