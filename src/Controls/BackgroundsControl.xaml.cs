using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.IO;
using System.ComponentModel;

namespace TelriTra.WorshipManager.Controls
{
    /// <summary>
    /// Interaction logic for BackgroundsControl.xaml
    /// </summary>
    public partial class BackgroundsControl : UserControl
    {
        public event EventHandler OnCurrentBackgroundChanged;
        private DragHelper dragHelper = null;
        private DropHelper dropHelper = null;

        private string _imagepath = AppDomain.CurrentDomain.BaseDirectory + "Backgrounds";
        private bool _showAddButton = true;

        public BackgroundCollection Backgrounds = new BackgroundCollection();

        /// <summary>
        /// Sets up the UserControl
        /// </summary>
        public BackgroundsControl()
        {
            InitializeComponent();
            // The field initializer's collection is replaced by the provider's instance, the one
            // PhotosListBox binds to. Setting Path later only shows up in the list because of this
            // swap.
            Backgrounds = (BackgroundCollection)(((this.Resources["Backgrounds"]) as ObjectDataProvider).Data);
            BackgroundColor.Text = Colors.Black.ToString();
            // Must run after Backgrounds is reassigned. Selecting the first folder fires
            // ImagesDir_SelectionChanged, which sets Path on the bound collection.
            GetFolders();
        }

        public void SetCurrentBackground(Background Background)
        {
            if (Background != null)
            {
                this.BackgroundColor.Text = Background.BackgroundColor.ToString();
                PreviewDisplay.DisplayControl.SetCurrentItem(Background, 1);
                // An empty image path marks a colour-only background, so it switches to the
                // Colours tab instead of looking for a picture.
                if (Background.BackgroundImage.Length > 0)
                {
                    // Takes the name of the picture's parent folder, e.g.
                    // "...\Backgrounds\Nature\sky.jpg" gives "Nature", in the same form GetFolders
                    // lists.
                    string path = System.IO.Path.GetDirectoryName(Background.BackgroundImage);
                    string[] parts = path.Split(System.IO.Path.DirectorySeparatorChar);
                    string lastFolders = parts.Last();
                    this.ImagesDir.Text = lastFolders;
                    // Matches by exact path in the currently loaded folder. If nothing matches,
                    // the list selection is left as it was.
                    for (int i = 0; i < this.PhotosListBox.Items.Count; i++)
                    {
                        Background bg = (Background)this.PhotosListBox.Items[i];
                        if (bg.BackgroundImage == Background.BackgroundImage)
                        {
                            this.PhotosListBox.SelectedIndex = i;
                            this.PhotosListBox.ScrollIntoView(this.PhotosListBox.Items[i]);
                            break;
                        }
                    }
                }
                else
                {
                    // Index 1 is the Colours tab.
                    this.tabBackgrounds.SelectedIndex = 1;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the "Add To Schedule" Button should be visible.
        /// </summary>
        public bool ShowAddButton
        {
            get { return _showAddButton; }
            set
            {
                _showAddButton = value;
                if (_showAddButton)
                {
                    AddButton.Visibility = Visibility.Visible;
                }
                else
                {
                    AddButton.Visibility = Visibility.Collapsed;
                }
            }

        }               

        /// <summary>
        /// Gets and populates the imagedir combobox with the background folders
        /// </summary>
        private void GetFolders()
        {
            ImagesDir.BeginInit();
            ImagesDir.Items.Clear();

            try
            {
                // If the Backgrounds folder is missing or unreadable, the combo stays empty and no
                // folder is selected.
                string[] folders = Directory.GetDirectories(_imagepath);
                string dir = "";
                foreach (string folder in folders)
                {
                    // Strips the base path for display, e.g. "<base>\Backgrounds\Nature" gives
                    // "Nature". The full path is kept for ImagesDir_SelectionChanged.
                    dir = folder.Replace(_imagepath+"\\", "");
                    ImagesDir.Items.Add(new ComboBoxItem(dir, folder));
                }
            }
            catch
            {
            }
            ImagesDir.EndInit();

            if (ImagesDir.Items.Count > 0)
            {
                // Selecting here raises SelectionChanged, which loads the first folder's pictures.
                ImagesDir.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Gets the currently selected background
        /// </summary>
        /// <returns>Background</returns>
        public Background GetBackground()
        {
            return (Background)PreviewDisplay.DisplayControl.CurrentItem;
        }

        /// <summary>
        /// Changes the current background folder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImagesDir_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this)) //Hide on designer
            {
                // Guards against the handler running before the field is assigned during
                // InitializeComponent.
                if (ImagesDir != null)
                {
                    if (ImagesDir.SelectedItem != null)
                    {
                        ComboBoxItem item = (ComboBoxItem)ImagesDir.SelectedItem;
                        Backgrounds.Path = item.Tag.ToString();
                    }        
                }
            }
        }

        /// <summary>
        /// Handles the mouse entering the PhotosListBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhotosListBox_MouseEnter(object sender, MouseEventArgs e)
        {
        }        


        /// <summary>
        /// Changes the current background colour
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            WMColor colour = (WMColor)BackgroundColor.SelectedItem;
            // The empty image path is what marks this background as colour-only elsewhere in this
            // control.
            Background bg = new Background("",colour.Color);
            bg.Title = "Colour: " + colour.Text;
            PreviewDisplay.DisplayControl.SetCurrentItem(bg, 1);
            if (OnCurrentBackgroundChanged != null)
            {
                OnCurrentBackgroundChanged(bg, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Changes the current selected background
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhotosListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PhotosListBox.SelectedItem != null)
            {
                Background bg = (Background)PhotosListBox.SelectedItem;
                PreviewDisplay.DisplayControl.SetCurrentItem(bg, 1);
                if (OnCurrentBackgroundChanged != null)
                {
                    OnCurrentBackgroundChanged(bg, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Adds the current background to the schedule when enter pressed in the listbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                AddToSchedule();
            }
        }

        private void AddToSchedule(object sender, RoutedEventArgs e)
        {
            AddToSchedule();
        }

        private void AddToSchedule(object sender, MouseButtonEventArgs e)
        {
            AddToSchedule();
        }

        private void AddToSchedule(object sender, KeyEventArgs e)
        {
            AddToSchedule();
        }

        private void AddToSchedule()
        {
            // Hiding the Add button also turns off adding by double-click and by Enter, since
            // every route ends here.
            if (AddButton.Visibility == Visibility.Visible)
            {
                Background bg = (Background)PreviewDisplay.DisplayControl.CurrentItem;
                // For a colour-only preview, the background is rebuilt from the colour currently
                // selected in the combo.
                if (bg != null && bg.BackgroundImage.Length == 0)
                {
                    WMColor colour = (WMColor)BackgroundColor.SelectedItem;
                    bg = new Background("", colour.Color);
                    bg.Title = "Colour: " + colour.Text;
                }
                if (bg != null)
                {
                    App.mainWindow.schedule.AddScheduleItem(bg, true);
                }
                else
                {
                    MessageBox.Show("Please choose a background first!",GlobalVars.global_AppName,MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Opens up a browse window so that the process can search for pictures
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void browse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = GlobalVars.global_SchedulePath;
            // Only .jpg and .bmp files are offered.
            dlg.Filter = "All Picture Files|*.jpg;*.bmp|JPEG Files(*.jpg)|*.jpg|Bitmap Files(*.bmp)|*.bmp";
            if (dlg.ShowDialog() == true)
            {
                // A browsed picture is only previewed, with black as its colour. It is not added
                // to PhotosListBox.
                Background bg = new Background(dlg.FileName, Colors.Black);
                PreviewDisplay.DisplayControl.SetCurrentItem(bg, 1);
                if (OnCurrentBackgroundChanged != null)
                {
                    OnCurrentBackgroundChanged(bg, EventArgs.Empty);
                }
            }

        }

        /// <summary>
        /// Adds the drag and drop support unless it's running in the visual designer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //check for parent control in case we're in visual designer
            if (App.mainWindow != null)
            {
                ListBoxDragDropDataProvider provider = new ListBoxDragDropDataProvider(this.PhotosListBox);
                dragHelper = new DragHelper(this.PhotosListBox, provider, App.mainWindow.gridMain);

                dropHelper = new DropHelper(typeof(Background), App.mainWindow.schedule.treeViewSchedule);
            }
        }
    }
}

namespace TelriTra.WorshipManager
{
    /// <summary>
    /// A class to describe a defined text style.
    /// </summary>
    public class TextStyle
    {
        private TextStyleEnum _textStyle;

        /// <summary>
        /// Initialises a new <see cref="TextStyle" /> class.
        /// </summary>
        /// <param name="Style">The text style to be defined this instance.</param>
        public TextStyle(TextStyleEnum Style)
        {
            _textStyle = Style;
        }

        /// <summary>
        /// Gets or sets the text style for this instance.
        /// </summary>
        public TextStyleEnum Style
        {
            get { return _textStyle; }
            set { _textStyle = value; }
        }

        public override string ToString()
        {
            return _textStyle.ToString(); 
        }
    }

    /// <summary>
    /// A collection of defined <see cref="TextStyle" /> instances.
    /// </summary>
    public class TextStyleCollection : System.Collections.ObjectModel.ObservableCollection<TextStyle>
    {
        /// <summary>
        /// Initialises a new <see cref="TextStyleCollection" /> class.
        /// </summary>
        public TextStyleCollection()
        {
            Update();
        }

        private void Update()
        {
            Clear();
            // One entry per enum member, in declaration order.
            string[] names = Enum.GetNames(typeof(TextStyleEnum));
            foreach (string name in names)
            {
                TextStyleEnum style = (TextStyleEnum)Enum.Parse(typeof(TextStyleEnum), name);
                this.Add(new TextStyle(style));
            }
        }
    }
}
