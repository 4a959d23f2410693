/*
 * Keeps the application's settings in static fields and moves them to and from the appSettings
 * section of Custom.config in the base directory. The XML is loaded once into a shared document on
 * first use, and GetConfig and SetConfig look up an add element by its key attribute to read or
 * overwrite its value. InitGlobalVariables fills the fields from that document, parsing numbers,
 * enums, colors split into R, G and B keys, and image paths, and also picks the output monitor and
 * the file named on the command line. SaveGlobalVariables writes the fields back into the same
 * keys and saves the file once at the end.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Forms;

namespace TelriTra.WorshipManager {
    class GlobalVars {
        public const string const_PresentationType = "TelriTra.WorshipManager.Presentation";
        public const string const_SongType = "TelriTra.WorshipManager.Song";
        public const string const_LiturgyType = "TelriTra.WorshipManager.Liturgy";
        public const string const_BibleType = "TelriTra.WorshipManager.Bible";
        public const string const_BackgroundType = "TelriTra.WorshipManager.Background";

        /// <summary>
        /// Starts as true; App's startup replaces it with the license check result, and it stays
        /// true if that check throws.
        /// </summary>
        public static bool global_DemoLicense = true;
        public static System.ComponentModel.License global_License = null;
        /// <summary>
        /// Filled from the assembly title by InitGlobalVariables; it stays empty when a title
        /// attribute exists but is blank, since the file-name fallback runs only when there is no
        /// title attribute at all.
        /// </summary>
        public static string global_AppName = "";
        public static bool global_ShowSplash = true;
        /// <summary>
        /// Version number of current application
        /// </summary>
        public static string global_AppVersion = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// The first command-line argument after the program path, or empty when the program was
        /// started without one.
        /// </summary>
        public static string global_Filename = "";
        /// <summary>
        /// Main window geometry and splitter positions are loaded from and saved to keys of the
        /// same names, except global_MainSplitCurrent, which uses the key MainSplitSchedule.
        /// </summary>
        public static int global_MainWidth;
        public static int global_MainHeight;
        public static int global_MainX;
        public static int global_MainY;
        public static int global_MainScheduleHeight;
        public static int global_MainSplitSetup;
        public static int global_MainSplitCurrent;
        /// <summary>
        /// Stored in the config by enum member name, as written by ToString and read back by
        /// Enum.Parse.
        /// </summary>
        public static WindowState global_MainWindowState;
        public static int global_MainSplitLeftSplit;
        public static int global_MainSplitRightSplit;
        public static string global_SchedulePath = "";

        /// <summary>
        /// Has no trailing separator, so a stored image path is treated as relative only when it
        /// begins with a backslash: \sky.jpg becomes this folder followed by \sky.jpg.
        /// </summary>
        public static string global_ImagePath = AppDomain.CurrentDomain.BaseDirectory + "Backgrounds";
        public static string global_FilterImagePath = "";
        public static bool global_FilterImageDisplay;
        public static Color global_FilterColor;
        /// <summary>
        /// Starts as an empty image; InitGlobalVariables replaces it with the loaded filter image,
        /// or with null when the path cannot be turned into an absolute URI.
        /// </summary>
        public static BitmapImage global_FilterImage = new BitmapImage();

        // Bible
        public static string global_BibleConn = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +
            AppDomain.CurrentDomain.BaseDirectory + @"Bibles\{0}.bible;Persist Security Info=False";
        /// <summary>
        /// Holds an absolute path after loading: a config value starting with a backslash is
        /// expanded against global_ImagePath, and it is saved back in that expanded form.
        /// </summary>
        public static string global_BibleBackground = "";
        public static Color global_BibleBackgroundColor;
        public static string global_BibleDefault = "";
        /// <summary>
        /// Text style and alignments are stored by enum member name and parsed with the
        /// case-sensitive Enum.Parse, so a misspelt name throws on load.
        /// </summary>
        public static TextStyleEnum global_BibleTextStyle;
        public static TextAlignment global_BibleTextAlign;
        public static System.Windows.Media.AlignmentY global_BibleVerticalTextAlign;
        public static System.Windows.Media.Color global_BibleOutlineColor;
        public static System.Windows.Media.Color global_BibleShadowColor;
        public static System.Windows.Media.Color global_BibleForeColor;
        public static System.Windows.Media.FontFamily global_BibleFontFamily;
        public static int global_BibleFontSize;
        /// <summary>
        /// The 50 and 100 defaults hold only until InitGlobalVariables overwrites them with config
        /// values.
        /// </summary>
        public static int global_BibleMonitorMarginLeft = 50;
        public static int global_BibleMonitorMarginRight = 50;
        public static int global_BibleMonitorMarginTop = 100;
        public static int global_BibleMonitorMarginBottom = 100;

        // ctrlSongs
        public static string global_CCLNumber = "Not set";
        /// <summary>
        /// Width and height come from the screen at global_MonitorIndex, which becomes 1 when more
        /// than one monitor is present and otherwise stays 0.
        /// </summary>
        public static int global_MonitorWidth = 0;
        public static int global_MonitorHeight = 0;
        public static int global_MonitorIndex = 0;
        public float global_MonitorRatio = 1;

        // Songs
        public static string global_SongsDB = AppDomain.CurrentDomain.BaseDirectory + @"Database\WorshipManager.mdb";
        /// <summary>
        /// Expanded and saved the same way as global_BibleBackground.
        /// </summary>
        public static string global_SongsBackground = "";
        public static System.Windows.Media.Color global_SongsBackgroundColor;
        public static TextStyleEnum global_SongsTextStyle;
        public static TextAlignment global_SongsTextAlign;
        public static System.Windows.Media.AlignmentY global_SongsVerticalTextAlign;
        public static System.Windows.Media.Color global_SongsOutlineColor;
        public static System.Windows.Media.Color global_SongsShadowColor;
        public static System.Windows.Media.Color global_SongsForeColor;
        public static System.Windows.Media.FontFamily global_SongsFontFamily;
        /// <summary>
        /// The 30 is only a default; loading replaces it with SongsFontSize from the config.
        /// </summary>
        public static int global_SongsFontSize = 30;
        public static int global_SongsMonitorMarginLeft = 50;
        public static int global_SongsMonitorMarginRight = 50;
        public static int global_SongsMonitorMarginTop = 100;
        public static int global_SongsMonitorMarginBottom = 100;

        // Liturgy
        public static string global_LiturgyDB = global_SongsDB;
        public static string global_LiturgyBackground = "";
        public static Color global_LiturgyBackgroundColor;
        public static TextStyleEnum global_LiturgyTextStyle;
        public static TextAlignment global_LiturgyTextAlign;
        public static System.Windows.Media.AlignmentY global_LiturgyVerticalTextAlign;
        public static System.Windows.Media.Color global_LiturgyOutlineColor;
        public static System.Windows.Media.Color global_LiturgyShadowColor;
        public static System.Windows.Media.Color global_LiturgyForeColor;
        public static System.Windows.Media.FontFamily global_LiturgyFontFamily;
        public static int global_LiturgyFontSize;
        public static int global_LiturgyMonitorMarginLeft = 50;
        public static int global_LiturgyMonitorMarginRight = 50;
        public static int global_LiturgyMonitorMarginTop = 100;
        public static int global_LiturgyMonitorMarginBottom = 100;

        /// <summary>
        /// Read from URLBuyNow and URLSupport on load, but SaveGlobalVariables does not write them
        /// back.
        /// </summary>
        public static string global_URLBuyNow = string.Empty;
        public static string global_URLSupport = string.Empty;
        
        /// <summary>
        /// The XML file holding every setting; it must contain an add element under
        /// configuration/appSettings for each key that is read or written.
        /// </summary>
        private static string customConfig = AppDomain.CurrentDomain.BaseDirectory + "Custom.config";
        /// <summary>
        /// The document that GetConfig and SetConfig edit in memory; only Save writes it to disk.
        /// </summary>
        private static XmlDocument configDom = new XmlDocument();
        private static bool domInit = false;

        /// <summary>
        /// Loads the file on the first call only; if Load throws, the flag stays false and the next
        /// call tries again.
        /// </summary>
        private static void InitDom() {
            if (!domInit) {
                configDom.Load(customConfig);
                domInit = true;
            }
        }

        /// <summary>
        /// Writes the whole in-memory document over Custom.config, including keys this class never
        /// changes.
        /// </summary>
        private static void Save() {
            configDom.Save(customConfig);
        }
     
        /// <summary>
        /// Must run before the fields are read, since most of them start at type defaults. Each
        /// GetConfig feeds a parse, so a missing key or a bad value throws partway through, leaving
        /// the fields set so far changed and the rest as they were.
        /// </summary>
        public static void InitGlobalVariables() {
            InitDom();
            // With at least two monitors, index 1 picks the second entry of Screen.AllScreens;
            // with one monitor the index keeps its earlier value, 0 at first.
            if (System.Windows.Forms.SystemInformation.MonitorCount > 1) {
                global_MonitorIndex = 1;
            }

            global_MonitorWidth = System.Windows.Forms.Screen.AllScreens[global_MonitorIndex].Bounds.Width;
            global_MonitorHeight = System.Windows.Forms.Screen.AllScreens[global_MonitorIndex].Bounds.Height;
            
            // argv[0] is the program path, so argv[1] is the first real argument; any further
            // arguments are ignored.
            string[] argv = System.Environment.GetCommandLineArgs();
            if (argv.Length > 1) {
                global_Filename = argv[1];
            }

            // Set up Globals
            object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(
                typeof(AssemblyTitleAttribute), false);

            // When the title attribute is present, its text is used unless it is blank. When there
            // is no attribute, the name comes from the assembly's CodeBase URI, so a CodeBase
            // ending in App.exe gives App.
            if (customAttributes.Length > 0) {
                AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)customAttributes[0];
                if (titleAttribute.Title != "") {
                    global_AppName = titleAttribute.Title;
                }
            } else {
                global_AppName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }

            // Set Main Window parameters
            global_SchedulePath = GetConfig("SchedulePath");
            // SchedulePath is the one window setting with a fallback: an empty value becomes the
            // user's Personal folder, and that folder is what gets saved back next time.
            if (global_SchedulePath.Length == 0) { global_SchedulePath = (Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)); }

            // int.Parse throws FormatException on an empty or non-numeric value, so each of these
            // keys needs a whole number in the config.
            global_MainWidth = int.Parse(GetConfig("MainWidth"));
            global_MainHeight = int.Parse(GetConfig("MainHeight"));
            global_MainX = int.Parse(GetConfig("MainX"));
            global_MainY = int.Parse(GetConfig("MainY"));
            // Accepts member names such as Maximized, which is the form SaveGlobalVariables writes
            // with ToString.
            global_MainWindowState = ((WindowState)System.Enum.Parse(typeof(WindowState), GetConfig("MainWindowState")));
            global_MainSplitLeftSplit = int.Parse(GetConfig("MainSplitLeftSplit"));
            global_MainSplitRightSplit = int.Parse(GetConfig("MainSplitRightSplit"));
            global_MainScheduleHeight = int.Parse(GetConfig("MainScheduleHeight"));
            global_MainSplitSetup = int.Parse(GetConfig("MainSplitSetup"));
            global_MainSplitCurrent = int.Parse(GetConfig("MainSplitSchedule"));

            // Boolean.Parse accepts True or False in any letter case, matching the text that
            // ToString writes back.
            global_FilterImageDisplay = Boolean.Parse(GetConfig("FilterBackgroundVisible"));
            global_FilterImagePath = GetConfig("FilterBackground");
            // Each channel is a separate key parsed as a byte, so its value must lie between 0 and
            // 255; 256 throws OverflowException.
            global_FilterColor = Color.FromRgb(
                byte.Parse(GetConfig("FilterColorR")),
                byte.Parse(GetConfig("FilterColorG")),
                byte.Parse(GetConfig("FilterColorB"))
            );
            // Example: with \Filter.png stored, the path becomes global_ImagePath followed by
            // \Filter.png; any other value is used as it stands.
            if (global_FilterImagePath.StartsWith(@"\")) { global_FilterImagePath = global_ImagePath + global_FilterImagePath; }
            // The Uri constructor needs an absolute path or URI, so an empty or relative value
            // throws, and the image is set to null instead of stopping the load.
            try {
                global_FilterImage = new BitmapImage(new Uri(global_FilterImagePath));
            } catch (Exception) {
                global_FilterImage = null;
            }
            
            global_BibleBackground = GetConfig("BibleBackground");
            if (global_BibleBackground.StartsWith(@"\")) { global_BibleBackground = global_ImagePath + global_BibleBackground; }
            global_BibleBackgroundColor = Color.FromRgb(
                byte.Parse(GetConfig("BibleBackgroundColorR")),
                byte.Parse(GetConfig("BibleBackgroundColorG")),
                byte.Parse(GetConfig("BibleBackgroundColorB"))
            );
            // Read as plain text; nothing here checks it against the Bibles folder.
            global_BibleDefault = GetConfig("BibleDefault");
            // Get background style
            global_BibleTextStyle = ((TextStyleEnum)System.Enum.Parse(typeof(TextStyleEnum), GetConfig("BibleTextStyle")));
            global_BibleTextAlign = ((TextAlignment)System.Enum.Parse(typeof(TextAlignment), GetConfig("BibleTextAlign")));
            global_BibleVerticalTextAlign = ((AlignmentY)System.Enum.Parse(typeof(AlignmentY), GetConfig("BibleVerticalTextAlign")));
            global_BibleOutlineColor = Color.FromRgb(
                byte.Parse(GetConfig("BibleOutlineColorR")),
                byte.Parse(GetConfig("BibleOutlineColorG")),
                byte.Parse(GetConfig("BibleOutlineColorB"))
                );
            global_BibleShadowColor = Color.FromRgb(
                byte.Parse(GetConfig("BibleShadowColorR")),
                byte.Parse(GetConfig("BibleShadowColorG")),
                byte.Parse(GetConfig("BibleShadowColorB"))
                );
            global_BibleForeColor = Color.FromRgb(
                byte.Parse(GetConfig("BibleForeColorR")),
                byte.Parse(GetConfig("BibleForeColorG")),
                byte.Parse(GetConfig("BibleForeColorB"))
                );
            // FontFamily.Source returns this name, and that is what SaveGlobalVariables writes
            // back to BibleFontFamily, so the font round-trips as its name.
            global_BibleFontFamily = new FontFamily(GetConfig("BibleFontFamily"));
            global_BibleFontSize = int.Parse(GetConfig("BibleFontSize"));

            global_BibleMonitorMarginLeft = int.Parse(GetConfig("BibleMonitorMarginLeft"));
            global_BibleMonitorMarginRight = int.Parse(GetConfig("BibleMonitorMarginRight"));
            global_BibleMonitorMarginTop = int.Parse(GetConfig("BibleMonitorMarginTop"));
            global_BibleMonitorMarginBottom = int.Parse(GetConfig("BibleMonitorMarginBottom"));

            // Read as text with no parsing, so any value loads and saves unchanged.
            global_CCLNumber = GetConfig("CCLNumber");

            // Set up Songs
            global_SongsBackground = GetConfig("SongsBackground");
            if (global_SongsBackground.StartsWith(@"\")) { global_SongsBackground = global_ImagePath + global_SongsBackground; }
            global_SongsBackgroundColor = Color.FromRgb(
                byte.Parse(GetConfig("SongsBackgroundColorR")),
                byte.Parse(GetConfig("SongsBackgroundColorG")),
                byte.Parse(GetConfig("SongsBackgroundColorB"))
            );

            global_SongsTextStyle = ((TextStyleEnum)System.Enum.Parse(typeof(TextStyleEnum), GetConfig("SongsTextStyle")));
            global_SongsTextAlign = ((TextAlignment)System.Enum.Parse(typeof(TextAlignment), GetConfig("SongsTextAlign")));
            global_SongsVerticalTextAlign = ((AlignmentY)System.Enum.Parse(typeof(AlignmentY), GetConfig("SongsVerticalTextAlign")));
            global_SongsOutlineColor = Color.FromRgb(
                byte.Parse(GetConfig("SongsOutlineColorR")),
                byte.Parse(GetConfig("SongsOutlineColorG")),
                byte.Parse(GetConfig("SongsOutlineColorB"))
                );
            global_SongsShadowColor = Color.FromRgb(
                byte.Parse(GetConfig("SongsShadowColorR")),
                byte.Parse(GetConfig("SongsShadowColorG")),
                byte.Parse(GetConfig("SongsShadowColorB"))
                );
            global_SongsForeColor = Color.FromRgb(
                byte.Parse(GetConfig("SongsForeColorR")),
                byte.Parse(GetConfig("SongsForeColorG")),
                byte.Parse(GetConfig("SongsForeColorB"))
                );
            global_SongsFontFamily = new FontFamily(GetConfig("SongsFontFamily"));
            global_SongsFontSize = int.Parse(GetConfig("SongsFontSize"));

            global_SongsMonitorMarginLeft = int.Parse(GetConfig("SongsMonitorMarginLeft"));
            global_SongsMonitorMarginRight = int.Parse(GetConfig("SongsMonitorMarginRight"));
            global_SongsMonitorMarginTop = int.Parse(GetConfig("SongsMonitorMarginTop"));
            global_SongsMonitorMarginBottom = int.Parse(GetConfig("SongsMonitorMarginBottom"));

            // Set up Liturgy
            global_LiturgyDB = global_SongsDB;
            // Liturgy settings mirror the Songs and Bible blocks key for key under the Liturgy
            // prefix; the liturgy database path is reset to the songs database just above, so both
            // use the same file.
            global_LiturgyBackground = GetConfig("LiturgyBackground");
            if (global_LiturgyBackground.StartsWith(@"\")) { global_LiturgyBackground = global_ImagePath + global_LiturgyBackground; }
            global_LiturgyBackgroundColor = Color.FromRgb(
                byte.Parse(GetConfig("LiturgyBackgroundColorR")),
                byte.Parse(GetConfig("LiturgyBackgroundColorG")),
                byte.Parse(GetConfig("LiturgyBackgroundColorB"))
            );
            global_LiturgyTextStyle = ((TextStyleEnum)System.Enum.Parse(typeof(TextStyleEnum), GetConfig("LiturgyTextStyle")));
            global_LiturgyTextAlign = ((TextAlignment)System.Enum.Parse(typeof(TextAlignment), GetConfig("LiturgyTextAlign")));
            global_LiturgyVerticalTextAlign = ((AlignmentY)System.Enum.Parse(typeof(AlignmentY), GetConfig("LiturgyVerticalTextAlign")));
            global_LiturgyOutlineColor = Color.FromRgb(
                byte.Parse(GetConfig("LiturgyOutlineColorR")),
                byte.Parse(GetConfig("LiturgyOutlineColorG")),
                byte.Parse(GetConfig("LiturgyOutlineColorB"))
                );
            global_LiturgyShadowColor = Color.FromRgb(
                byte.Parse(GetConfig("LiturgyShadowColorR")),
                byte.Parse(GetConfig("LiturgyShadowColorG")),
                byte.Parse(GetConfig("LiturgyShadowColorB"))
                );
            global_LiturgyForeColor = Color.FromRgb(
                byte.Parse(GetConfig("LiturgyForeColorR")),
                byte.Parse(GetConfig("LiturgyForeColorG")),
                byte.Parse(GetConfig("LiturgyForeColorB"))
                );
            global_LiturgyFontFamily = new FontFamily(GetConfig("LiturgyFontFamily"));
            global_LiturgyFontSize = int.Parse(GetConfig("LiturgyFontSize"));
            // Margins are whole numbers with no range check here; a negative value parses and is
            // stored as given.
            global_LiturgyMonitorMarginLeft = int.Parse(GetConfig("LiturgyMonitorMarginLeft"));
            global_LiturgyMonitorMarginRight = int.Parse(GetConfig("LiturgyMonitorMarginRight"));
            global_LiturgyMonitorMarginTop = int.Parse(GetConfig("LiturgyMonitorMarginTop"));
            global_LiturgyMonitorMarginBottom = int.Parse(GetConfig("LiturgyMonitorMarginBottom"));

            // These are the last keys read, so an exception anywhere earlier leaves both URLs
            // unchanged.
            global_URLBuyNow = GetConfig("URLBuyNow");
            global_URLSupport = GetConfig("URLSupport");
        }

        /// <summary>
        /// Every key written must already exist in Custom.config, because SetConfig only overwrites
        /// an existing value attribute. All changes collect in the in-memory document and reach the
        /// file in the single Save call at the end, so an exception partway leaves the file as it
        /// was.
        /// </summary>
        public static void SaveGlobalVariables() {
            InitDom();
            SetConfig("FilterBackgroundVisible",global_FilterImageDisplay.ToString());
            // Replace differs from the original only when global_ImagePath occurs in it, and then
            // the folder part is cut out; e.g. global_ImagePath followed by \Filter.png is stored
            // as \Filter.png, which loading expands again. The Bible, Songs and Liturgy background
            // paths are written as held, without this shortening.
            if (global_FilterImagePath.Replace(global_ImagePath,"") != global_FilterImagePath) {
              SetConfig("FilterBackground", global_FilterImagePath.Replace(global_ImagePath, ""));
            } else {
                SetConfig("FilterBackground", global_FilterImagePath);
            }
            // Colors are stored as three decimal byte keys, the same split that
            // InitGlobalVariables reads.
            SetConfig("FilterColorR",global_FilterColor.R.ToString());
            SetConfig("FilterColorG",global_FilterColor.G.ToString());
            SetConfig("FilterColorB",global_FilterColor.B.ToString());

            SetConfig("SchedulePath",global_SchedulePath);
            // Main Window
            // Screen section
            SetConfig("MainWidth",global_MainWidth.ToString());
            SetConfig("MainHeight",global_MainHeight.ToString());
            SetConfig("MainX",global_MainX.ToString());
            SetConfig("MainY",global_MainY.ToString());
            SetConfig("MainWindowState", global_MainWindowState.ToString());
            SetConfig("MainSplitLeftSplit", global_MainSplitLeftSplit.ToString());
            SetConfig("MainSplitRightSplit", global_MainSplitRightSplit.ToString());
            SetConfig("MainScheduleHeight",global_MainScheduleHeight.ToString());
            SetConfig("MainSplitSetup",global_MainSplitSetup.ToString());
            SetConfig("MainSplitSchedule",global_MainSplitCurrent.ToString());

            // Bible
            // Configuration Panel
            SetConfig("CCLNumber",global_CCLNumber);
            // Background Image
            SetConfig("BibleBackground",global_BibleBackground);
            // Background Colors
            SetConfig("BibleBackgroundColorR", global_BibleBackgroundColor.R.ToString());
            SetConfig("BibleBackgroundColorG", global_BibleBackgroundColor.G.ToString());
            SetConfig("BibleBackgroundColorB", global_BibleBackgroundColor.B.ToString());
            // Slides
            SetConfig("BibleDefault", global_BibleDefault);
            // Text Style
            SetConfig("BibleTextStyle",global_BibleTextStyle.ToString());
            // Enum values are written by member name, e.g. Center, which Enum.Parse reads back on
            // the next load.
            SetConfig("BibleTextAlign", global_BibleTextAlign.ToString());
            SetConfig("BibleVerticalTextAlign", global_BibleVerticalTextAlign.ToString());
            // Text Colors
            SetConfig("BibleOutlineColorR", global_BibleOutlineColor.R.ToString());
            SetConfig("BibleOutlineColorG", global_BibleOutlineColor.G.ToString());
            SetConfig("BibleOutlineColorB", global_BibleOutlineColor.B.ToString());
            SetConfig("BibleShadowColorR", global_BibleShadowColor.R.ToString());
            SetConfig("BibleShadowColorG", global_BibleShadowColor.G.ToString());
            SetConfig("BibleShadowColorB", global_BibleShadowColor.B.ToString());
            SetConfig("BibleForeColorR", global_BibleForeColor.R.ToString());
            SetConfig("BibleForeColorG", global_BibleForeColor.G.ToString());
            SetConfig("BibleForeColorB", global_BibleForeColor.B.ToString());

            // Fonts
            SetConfig("BibleFontFamily", global_BibleFontFamily.Source);
            SetConfig("BibleFontSize", global_BibleFontSize.ToString());
            // Monitor Margins
            SetConfig("BibleMonitorMarginLeft",global_BibleMonitorMarginLeft.ToString());
            SetConfig("BibleMonitorMarginRight",global_BibleMonitorMarginRight.ToString());
            SetConfig("BibleMonitorMarginTop",global_BibleMonitorMarginTop.ToString());
            SetConfig("BibleMonitorMarginBottom",global_BibleMonitorMarginBottom.ToString());

            // Songs
            // Background Image
            SetConfig("SongsBackground",global_SongsBackground);
            // Background Colors
            SetConfig("SongsBackgroundColorR", global_SongsBackgroundColor.R.ToString());
            SetConfig("SongsBackgroundColorG", global_SongsBackgroundColor.G.ToString());
            SetConfig("SongsBackgroundColorB", global_SongsBackgroundColor.B.ToString());

            // Text Style
            SetConfig("SongsTextStyle", global_SongsTextStyle.ToString());
            SetConfig("SongsTextAlign", global_SongsTextAlign.ToString());
            SetConfig("SongsVerticalTextAlign", global_SongsVerticalTextAlign.ToString());
            // Text Colors
            SetConfig("SongsOutlineColorR", global_SongsOutlineColor.R.ToString());
            SetConfig("SongsOutlineColorG", global_SongsOutlineColor.G.ToString());
            SetConfig("SongsOutlineColorB", global_SongsOutlineColor.B.ToString());
            SetConfig("SongsShadowColorR", global_SongsShadowColor.R.ToString());
            SetConfig("SongsShadowColorG", global_SongsShadowColor.G.ToString());
            SetConfig("SongsShadowColorB", global_SongsShadowColor.B.ToString());
            SetConfig("SongsForeColorR", global_SongsForeColor.R.ToString());
            SetConfig("SongsForeColorG", global_SongsForeColor.G.ToString());
            SetConfig("SongsForeColorB", global_SongsForeColor.B.ToString());

            // Fonts
            SetConfig("SongsFontFamily", global_SongsFontFamily.Source);
            SetConfig("SongsFontSize", global_SongsFontSize.ToString());

            SetConfig("SongsMonitorMarginLeft",global_SongsMonitorMarginLeft.ToString());
            SetConfig("SongsMonitorMarginRight",global_SongsMonitorMarginRight.ToString());
            SetConfig("SongsMonitorMarginTop",global_SongsMonitorMarginTop.ToString());
            SetConfig("SongsMonitorMarginBottom",global_SongsMonitorMarginBottom.ToString());

            // Liturgy
            // Background Image
            SetConfig("LiturgyBackground",global_LiturgyBackground);
            // Background Colors
            SetConfig("LiturgyBackgroundColorR", global_LiturgyBackgroundColor.R.ToString());
            SetConfig("LiturgyBackgroundColorG", global_LiturgyBackgroundColor.G.ToString());
            SetConfig("LiturgyBackgroundColorB", global_LiturgyBackgroundColor.B.ToString());
            // Text Style
            SetConfig("LiturgyTextStyle",global_LiturgyTextStyle.ToString());
            SetConfig("LiturgyTextAlign", global_LiturgyTextAlign.ToString());
            SetConfig("LiturgyVerticalTextAlign", global_LiturgyVerticalTextAlign.ToString());
            // Text Colors
            SetConfig("LiturgyOutlineColorR", global_LiturgyOutlineColor.R.ToString());
            SetConfig("LiturgyOutlineColorG", global_LiturgyOutlineColor.G.ToString());
            SetConfig("LiturgyOutlineColorB", global_LiturgyOutlineColor.B.ToString());
            SetConfig("LiturgyShadowColorR", global_LiturgyShadowColor.R.ToString());
            SetConfig("LiturgyShadowColorG", global_LiturgyShadowColor.G.ToString());
            SetConfig("LiturgyShadowColorB", global_LiturgyShadowColor.B.ToString());
            SetConfig("LiturgyForeColorR", global_LiturgyForeColor.R.ToString());
            SetConfig("LiturgyForeColorG", global_LiturgyForeColor.G.ToString());
            SetConfig("LiturgyForeColorB", global_LiturgyForeColor.B.ToString());

            // Fonts
            SetConfig("LiturgyFontFamily", global_LiturgyFontFamily.Source);
            SetConfig("LiturgyFontSize", global_LiturgyFontSize.ToString());

            SetConfig("LiturgyMonitorMarginLeft",global_LiturgyMonitorMarginLeft.ToString());
            SetConfig("LiturgyMonitorMarginRight",global_LiturgyMonitorMarginRight.ToString());
            SetConfig("LiturgyMonitorMarginTop",global_LiturgyMonitorMarginTop.ToString());
            SetConfig("LiturgyMonitorMarginBottom",global_LiturgyMonitorMarginBottom.ToString());

            // The only disk write; nothing before it touches the file.
            Save();
        }

        private static String GetConfig(String Key) {
            InitDom();
            return configDom.SelectSingleNode("configuration/appSettings/add[@key='" + Key + "']/@value").Value;
        }

        /// <summary>
        /// Changes only the in-memory document; nothing reaches the file until Save. It never
        /// creates an element, so an unknown key throws NullReferenceException, just as in
        /// GetConfig.
        /// </summary>
        private static void SetConfig(String Key, String Value) {
            InitDom();
            configDom.SelectSingleNode("configuration/appSettings/add[@key='" + Key + "']/@value").Value = Value;
        }
    }
}
