/*
 * Sets up the main operator window and the separate output window, then handles menu, command-bar
 * and window events. Startup initializes GlobalVars first, then creates the output window and the
 * XAML controls, places both windows on screens, and loads a default blank item into three display
 * controls. A schedule selection goes only to the setup display; ShowItem then copies that item
 * and its chosen page to the current display and the output window and advances the schedule.
 * Window_Loaded subscribes to schedule selection before loading the saved schedule. Status-bar
 * helpers wrap long operations.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Interop;
using System.Windows.Resources;
using System.IO;
using WinForms = System.Windows.Forms;
using FileDialog = Microsoft.Win32.FileDialog;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog; 
using OpenFileDialog = Microsoft.Win32.OpenFileDialog; 
using TelriTra.WorshipManager.Controls;
using JRO;
using System.Windows.Shell;

namespace TelriTra.WorshipManager.Windows
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The output window is created in the constructor and reused for the window's whole life;
        /// the show, hide, fade and text commands all act on its display control.
        /// </summary>
        public OutputWindow output;
        /// <summary>
        /// Holds the toolbox column width while the toolbox is hidden so that checking the toolbox
        /// again restores it; until it is first hidden it keeps its default-constructed value.
        /// </summary>
        private GridLength _toolboxWidth = new GridLength();

        /// <summary>
        /// The order of calls matters: GlobalVars must be initialized before anything reads it, and
        /// the named controls used below exist only after InitializeComponent.
        /// </summary>
        public MainWindow()
        {
            // The start-up cursor stays in place through the whole constructor and is cleared as
            // its last step.
            Mouse.OverrideCursor = Cursors.AppStarting;

            // Initialize global variables
            GlobalVars.InitGlobalVariables();

            // Initialize projector window
            output = new OutputWindow();

            // Builds the XAML-declared controls; SetupDisplayControl, schedule, RecentFileList and
            // the others are null before this call.
            InitializeComponent();

            RecentFileList.UseXmlPersister();
            // Picking an entry in the recent-file menu loads that schedule file straight into the
            // schedule control.
            RecentFileList.MenuClick += (s, e) =>
            {
                schedule.LoadSchedule(e.Filepath);
            };

            WinForms.Screen mScreen0 = WinForms.Screen.PrimaryScreen;
            // Places the main window at the top-left corner of the primary monitor's bounds.
            WindowStartupLocation = WindowStartupLocation.Manual;   // Position manually
            Left = mScreen0.Bounds.Left;    // On the LEFT of PRIMARY monitor
            Top = mScreen0.Bounds.Top;      // On the same TOP of PRIMARY monitor

            this.UpdateLayout();

            // An indeterminate bar is shown while the constructor runs; it is hidden again once
            // the default item has been loaded.
            InitStatusBarProgress("Loading...", true);

            List<DisplayControl> setupDisplayControls = new List<DisplayControl>();         // Current display list
            List<DisplayControl> currentDisplayControls = new List<DisplayControl>();       // Next display list

            // The setup page list drives only the setup display.
            setupDisplayControls.Add(SetupDisplayControl.DisplayControl);
            currentDisplayControls.Add(CurrentDisplayControl.DisplayControl);
            // The current page list drives both the current display and the output window's
            // display, so changing pages there changes both at once.
            currentDisplayControls.Add(output.DisplayContainer.DisplayControl);

            SetupPageControl.SetDisplayControl(setupDisplayControls);
            CurrentPageControl.SetDisplayControl(currentDisplayControls);

            // Set projector to selected monitor if possible
            WinForms.Screen[] allScreens = WinForms.Screen.AllScreens;
            // An out-of-range index falls back to the primary monitor; with two screens, an index
            // of 2 or -1 gives the primary screen.
            WinForms.Screen mScreen = (GlobalVars.global_MonitorIndex >= 0 && GlobalVars.global_MonitorIndex < allScreens.Length)
                ? allScreens[GlobalVars.global_MonitorIndex]
                : mScreen0;

            // The output window's top-left corner is set to the chosen screen's corner, but the
            // window is not shown here.
            output.WindowStartupLocation = WindowStartupLocation.Manual;    // Position manually
            output.Left = mScreen.Bounds.Left;                              // On selected monitor
            output.Top = mScreen.Bounds.Top;                                // On the top of selected monitor

            //----------------------------------------------------------------------------
            // Open default blank page
            //----------------------------------------------------------------------------
            ScheduleItemBase itemBase = new ScheduleItemBase();             // Create item
            // The blank start-up item uses the configured filter image as its background.
            itemBase.BackgroundImage = GlobalVars.global_FilterImagePath;   // Default background

            // Load default blank text - open the specified xaml file
            Uri uri = new Uri("Documents/DefaultDocument.xaml", UriKind.Relative);
            // The blank document is read from a resource built into the application, not from a
            // file on disk.
            StreamResourceInfo info = Application.GetResourceStream(uri);
            XamlReader xamlReader = new XamlReader();
            FlowDocument swapDocument = (FlowDocument)xamlReader.LoadAsync(info.Stream);
            // Use the TextRange class to copy the contents of the FlowDocument to the TemplatesDocument item
            TextRange textRange = new TextRange(swapDocument.ContentStart, swapDocument.ContentEnd);
            // Save the TemplatesDocument to the ScheduleItem
            MemoryStream ms = new MemoryStream();
            // The document's content is serialized as XAML into the memory stream and then stored
            // as a string in DisplayText.
            textRange.Save(ms, System.Windows.DataFormats.Xaml);
            // ASCIIEncoding.Default is the inherited Encoding.Default, the system's default code
            // page, not an ASCII encoding.
            itemBase.DisplayText = System.Text.ASCIIEncoding.Default.GetString(ms.ToArray());

            // Set default
            SetupDisplayControl.DisplayControl.SetCurrentItem(itemBase, 1);
            // All three displays start on page 1 of the same blank item, so the preview and the
            // output match before any schedule item is shown.
            CurrentDisplayControl.DisplayControl.SetCurrentItem(itemBase, 1);
            output.DisplayContainer.DisplayControl.SetCurrentItem(itemBase, 1);
            //----------------------------------------------------------------------------
            if (GlobalVars.global_MonitorIndex > 0)
            {
                // The output window opens automatically only for a monitor index above 0; index 0
                // is handled in Window_ContentRendered.
                showOutputCheckBox.IsChecked = true;
                output.Show();
            }

            if (GlobalVars.global_DemoLicense == false)
            {
                // Hides the Buy Now entry when the licence is not a demo licence.
                BuyNow.Visibility = Visibility.Collapsed;
            }

            SetStatusBarText("");                       // Reset to default text
            HideStatusBarProgress();
            
            //----------------------------------------------------------------------------
            // Initialize song count
            //----------------------------------------------------------------------------
            SongCount.Text = Songs.Songs.Count.ToString();
            // The song and liturgy counters are set once here and then recomputed on every
            // collection change.
            Songs.Songs.CollectionChanged +=
                new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Songs_CollectionChanged);

            LiturgyCount.Text = Liturgys.Liturgys.Count.ToString();
            Liturgys.Liturgys.CollectionChanged +=
                new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Liturgys_CollectionChanged);

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Recounts the whole collection on any add, remove or reset rather than using the change
        /// details.
        /// </summary>
        void Liturgys_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            LiturgyCount.Text = Liturgys.Liturgys.Count.ToString();
        }

        void Songs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SongCount.Text = Songs.Songs.Count.ToString();
        }

        private void LaunchHelp()
        {
        }

        // Update command bar when a new schedule item is selected - update projector window
        private void schedule_OnScheduleItemAfterSelect(object sender, EventArgs e)
        {
            // The sender must be a ScheduleItemBase, or the cast throws. Only the setup display
            // changes; the output window keeps its item until ShowItem runs.
            SetupDisplayControl.DisplayControl.SetCurrentItem((ScheduleItemBase)sender, 1);
        }

        // Set default status bar text
        public void SetStatusBarText(string NewStatusBarText)
        {
            // An empty string shows "Ready"; a null string throws, because Length is read first.
            if (NewStatusBarText.Length > 0)
                StatusBarText.Text = NewStatusBarText;
            else
                StatusBarText.Text = "Ready";

            StatusBarText.UpdateLayout();
        }

        // Set default initial progress bar settings
        // Used for determinate setting
        public void InitStatusBarProgress(string NewStatusBarText, int Min, int Max)
        {
            // Determinate overload: the bar starts at Min, and SetStatusBarProgress moves it
            // toward Max.
            SetStatusBarText(NewStatusBarText);

            StatusBarProgress.Minimum = Min;
            StatusBarProgress.Maximum = Max;
            StatusBarProgress.Value = Min;
            StatusBarProgress.Visibility = Visibility.Visible;
            StatusBarProgress.UpdateLayout();
        }

        // Used for indeterminate setting
        public void InitStatusBarProgress(string NewStatusBarText, bool IsIndeterminate)
        {
            SetStatusBarText(NewStatusBarText);
            
            StatusBarProgress.IsIndeterminate = IsIndeterminate;
            StatusBarProgress.Visibility = Visibility.Visible;
            StatusBarProgress.UpdateLayout();
        }

        public void HideStatusBarProgress()
        {
            // Collapsed rather than Hidden, so the bar takes no room in the status bar.
            StatusBarProgress.Visibility = Visibility.Collapsed;
        }

        public void SetStatusBarProgress(int Value)
        {
            StatusBarProgress.Value = Value;
        }

        // ************************************************--------------------------------
        // SCHEDULE MENU ITEMS
        // ************************************************--------------------------------
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Dispatches on the header text, so each case must match the XAML header exactly,
            // access-key underscores included; an unmatched header does nothing.
            MenuItem selectedMenu = (MenuItem)sender;

            switch (selectedMenu.Header.ToString())
            {
                case "E_xit":
                    Close();
                    break;

                case "_Open...":
                    schedule.Open();
                    break;

                case "Schedule...":
                    schedule.New();
                    break;

                case "Song...":
                    Songs.NewSong();
                    break;

                case "Liturgy...":
                    Liturgys.NewLiturgy();
                    break;
 
                case "_Save":
                    schedule.Save();
                    break;

                case "Save _As...":
                    schedule.SaveAs();
                    break;

                case "Print schedule...":
                    schedule.Print();
                    break;

                case "_Options":
                    // The wait cursor and progress bar cover only the construction of the options
                    // window and are cleared before ShowDialog, which blocks until the dialog
                    // closes.
                    Mouse.OverrideCursor = Cursors.Wait;
                    InitStatusBarProgress("Loading options", true);
                    ToolsWindow tools = new ToolsWindow();
                    tools.Owner = App.mainWindow;
                    SetStatusBarText("");                       // Reset to default text
                    HideStatusBarProgress();
                    Mouse.OverrideCursor = null;
                    tools.ShowDialog();
                    tools = null;
                    break;

                //----------------------------------------------------------------------------
                // Tools functions
                //----------------------------------------------------------------------------
                case "_Compact and repair database":
                    // Backup-then-compact sequence: remove the old backup, copy the live database
                    // to ".old", delete the live file, then compact ".old" back into the original
                    // path.
                    Mouse.OverrideCursor = Cursors.Wait;
                    InitStatusBarProgress("Backup current file", true);
                    // Tracks whether the live file has been deleted, so the failure path restores
                    // the backup only when the live file is actually gone.
                    bool liveDeleted = false;
                    try
                    {
                        // File.Delete does not throw when the file is missing, so a first run with
                        // no earlier backup goes on normally.
                        System.IO.File.Delete(GlobalVars.global_SongsDB + ".old");
                        System.IO.File.Copy(GlobalVars.global_SongsDB, GlobalVars.global_SongsDB + ".old");
                        System.IO.File.Delete(GlobalVars.global_SongsDB);
                        liveDeleted = true;
                        SetStatusBarText("Compact and repair database");
                        JRO.JetEngine jro = new JetEngineClass();
                        // Compacts from the .old copy into a fresh file at the original path.
                        // Engine Type=5 asks Jet to write the 4.0 format.
                        jro.CompactDatabase("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + GlobalVars.global_SongsDB + ".old",
                            "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + GlobalVars.global_SongsDB + ";Jet OLEDB:Engine Type=5");
                        SetStatusBarText("");                       // Reset to default text
                        HideStatusBarProgress();
                        Mouse.OverrideCursor = null;
                        MessageBox.Show("Compact and repair complete", GlobalVars.global_AppName);
                    }
                    catch (Exception ex)
                    {
                        // Once the live file is gone, the .old copy is put back in its place, over
                        // anything the compaction left there.
                        if (liveDeleted)
                            System.IO.File.Copy(GlobalVars.global_SongsDB + ".old", GlobalVars.global_SongsDB, true);
                        SetStatusBarText("");                       // Reset to default text
                        HideStatusBarProgress();
                        Mouse.OverrideCursor = null;
                        MessageBox.Show("Compact and repair failed:\r\n\r\n" + ex.Message, GlobalVars.global_AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // On either path the cursor, the status text and the progress bar are reset
                    // before the message box appears.
                    break;

                //----------------------------------------------------------------------------
                case "About WorshipManager":
                    // Opened modally and owned by the main window, so it stays in front of it.
                    AboutWindow aboutWindow = new AboutWindow();
                    aboutWindow.Owner = this;
                    aboutWindow.ShowDialog();
                    aboutWindow = null;
                    break;

                case "Buy now...":
                    OpenLink(GlobalVars.global_URLBuyNow);
                    break;

                case "Support...":
                    OpenLink(GlobalVars.global_URLSupport);
                    break;
            }
        }

        /// <summary>
        /// Opens the link through the shell; this method never throws, because every failure is
        /// caught.
        /// </summary>
        public void OpenLink(string sUrl)
        {
            try
            {
                //Launch configured browser
                System.Diagnostics.Process.Start(sUrl);
            }

            catch (Exception ex)
            {
                // Compares the exact type name, so only a Win32Exception itself skips the
                // IExplore.exe fallback; a subclass of it would still try the fallback.
                if (ex.GetType().ToString() != "System.ComponentModel.Win32Exception")
                {
                    try
                    {
                        //Launch IE browser
                        System.Diagnostics.ProcessStartInfo psInfo = 
                            new System.Diagnostics.ProcessStartInfo("IExplore.exe", sUrl);
                        System.Diagnostics.Process.Start(psInfo);
                        psInfo = null;
                    }

                    catch (Exception)
                    {
                    }
                }
            }
        }

        // ************************************************--------------------------------
        // MAIN WINDOW ITEMS
        // ************************************************--------------------------------
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A Cancel answer to the unsaved-changes prompt stops the close; any other answer
            // shuts down the whole application, the output window included.
            if (schedule.CheckIsDirty() == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
                return;
            }
            Exit(sender, null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is attached before the schedule loads, so any item selected during
            // loading already reaches the setup display.
            schedule.OnScheduleItemAfterSelect += 
                new EventHandler(schedule_OnScheduleItemAfterSelect);

            schedule.LoadSchedule(GlobalVars.global_Filename);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Index 0 means the output uses the primary screen, where the main window also sits,
            // so the output window shows a button to get back to the main window.
            if (GlobalVars.global_MonitorIndex == 0)
            {
                output.buttonShowMain.Visibility = Visibility.Visible;

                if (GlobalVars.global_DemoLicense == false)
                    CurrentDisplayControl.DisplayControl.MultiMonitor = false;
            }
        }

        // ************************************************-------------------------------
        // MENU COMMANDS SECTION
        // ************************************************-------------------------------
        private void Exit(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void HideOutput(object sender, RoutedEventArgs e)
        {
            // Hidden rather than closed, so the same output window can be shown again later.
            output.Visibility = Visibility.Hidden;
        }

        private void ShowOutput(object sender, RoutedEventArgs e)
        {
            output.Visibility = Visibility.Visible;
        }

        public void ShowItem(object sender, System.Windows.RoutedEventArgs e)
        {
            // ListView indexes start at 0 and pages start at 1: selected index 2 gives page 3, and
            // no selection (-1) gives page 1.
            int myPage = 1;                                                         // Default to page 1 

            // If a page in item is selected - use that one
            if (SetupPageControl.lv.SelectedIndex != -1)
                myPage = SetupPageControl.lv.SelectedIndex + 1;

            // The output window and the current display get the same item and page, so the
            // operator's preview matches what is shown.
            output.DisplayContainer.DisplayControl.SetCurrentItem(
                SetupDisplayControl.DisplayControl.GetCurrentItem(), myPage);

            CurrentDisplayControl.DisplayControl.SetCurrentItem(
                SetupDisplayControl.DisplayControl.GetCurrentItem(), myPage);

            // Moves the schedule on after showing, so the next item is ready in the setup display.
            schedule.GetNextItem();
        }

        private void Fade(object sender, System.Windows.RoutedEventArgs e)
        {
            output.DisplayContainer.DisplayControl.Fade();
        }

        private void ShowText(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only this handler checks CurrentDisplayControl for null before touching both page
            // viewers.
            if (CurrentDisplayControl != null)
            {
                output.DisplayContainer.DisplayControl.pageViewer.Visibility = Visibility.Visible;
                
                CurrentDisplayControl.DisplayControl.pageViewer.Visibility = Visibility.Visible;
            }
        }

        private void HideText(object sender, System.Windows.RoutedEventArgs e)
        {
            // Hides only the text layer on both displays; the item stays loaded, so ShowText
            // brings the same page back.
            output.DisplayContainer.DisplayControl.pageViewer.Visibility = Visibility.Hidden;

            CurrentDisplayControl.DisplayControl.pageViewer.Visibility = Visibility.Hidden;
        }

        // Commands from command bar
        private void Open(object sender, System.Windows.RoutedEventArgs e)
        {
            schedule.Open();
        }

        private void Save(object sender, System.Windows.RoutedEventArgs e)
        {
            schedule.Save();
        }

        private void ViewToolbox_Checked(object sender, RoutedEventArgs e)
        {
            // Guards against the handler running before the named column has been assigned.
            if (colToolbox != null)
            {
                colToolbox.Width = _toolboxWidth;
                gridSplitterToolbox.Visibility = Visibility.Visible;
            }
        }

        private void ViewToolbox_Unchecked(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // Saves the current width before collapsing the column to zero, so ViewToolbox_Checked
            // can put it back.
            _toolboxWidth = colToolbox.Width;
            colToolbox.Width = new GridLength(0);
            gridSplitterToolbox.Visibility = Visibility.Collapsed;

            Mouse.OverrideCursor = null;
        }
    }
}
