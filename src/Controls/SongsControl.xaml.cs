/*
 * Lists songs from a SongCollection set as DataContext, with column-header sorting, title search,
 * a preview pane, and commands to create, edit, delete, print and schedule songs through
 * App.mainWindow. The sort state from header clicks is kept in fields and reused by NewSong, so a
 * newly added song lands in the current order. On Loaded, drag and drop helpers link the list to
 * the main window's schedule tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TelriTra.WorshipManager.Windows;

namespace TelriTra.WorshipManager.Controls
{
    /// <summary>
    /// Interaction logic for SongsControl.xaml
    /// </summary>
    public partial class SongsControl : UserControl
    {

        /// <summary>
        /// Null until the first header click; NewSong then sorts by the first column instead.
        /// </summary>
        GridViewColumnHeader _lastHeaderClicked = null;
        ListSortDirection _lastDirection = ListSortDirection.Ascending;
        public SongCollection Songs;
        DragHelper dragHelper;
        DropHelper dropHelper;

        public SongsControl()
        {
            InitializeComponent();
            // In the designer, Songs stays null and nothing is bound.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                Songs = new SongCollection();
                this.DataContext = Songs;
            }

            // Going through -1 first makes the move to index 0 a real change, so SelectionChanged
            // fires and fills the preview.
            if (lv.Items.Count > 0)
            {
                lv.SelectedIndex = -1;
                lv.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Clicking the same header again flips the direction, and a different header starts
        /// ascending; the Padding header, the empty area past the last column, is ignored.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked != null)
            {
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;
                    if (headerClicked != _lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (_lastDirection == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;
                        }
                    }

                    // The header text is used as the property path to sort on, so it must match an
                    // item property name; a non-string header gives null.
                    string sortBy = headerClicked.Column.Header as string;
                    Sort(sortBy, direction);
                    
                    if (direction == ListSortDirection.Ascending)
                    {
                        headerClicked.Column.HeaderTemplate =
                          Resources["HeaderTemplateArrowUp"] as DataTemplate;
                    }
                    else
                    {
                        headerClicked.Column.HeaderTemplate =
                          Resources["HeaderTemplateArrowDown"] as DataTemplate;
                    }

                    // Remove arrow from previously sorted header
                    if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
                    {
                        _lastHeaderClicked.Column.HeaderTemplate = null;
                    }

                    _lastHeaderClicked = headerClicked;
                    _lastDirection = direction;
                }
            }
        }

        /// <summary>
        /// Replaces any earlier sort with a single key on the default view of the list's source,
        /// then re-sorts the items.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView =
              CollectionViewSource.GetDefaultView(lv.ItemsSource);

            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        /// <summary>
        /// The song is added only when the dialog returns true; it is then re-sorted with the last
        /// key and direction, and selected and scrolled into view.
        /// </summary>
        public void NewSong()
        {
            Song newSong = new Song();
            SongWindow songWin = new SongWindow(newSong);
            songWin.Owner = App.mainWindow;
            if ((bool)songWin.ShowDialog())
            {
                Songs.Add(newSong);
                string sortBy = gv.Columns[0].Header as string;
                if (_lastHeaderClicked != null)
                {
                    sortBy = _lastHeaderClicked.Column.Header as string;                    
                }
                this.Sort(sortBy, _lastDirection);
                lv.SelectedItem = newSong;
                lv.ScrollIntoView(newSong);
            }
        }
        /// <summary>
        /// Expects a selected song; the song is removed from the list only when its own Delete
        /// reports success.
        /// </summary>
        private void DeleteSong(object sender, RoutedEventArgs e)
        {
            Song selectedSong = (Song)lv.SelectedItem;
            if (MessageBox.Show("'" + selectedSong.Title + "' will be deleted permanantly",GlobalVars.global_AppName, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
            {
                if (selectedSong.Delete())
                {
                    Songs.Remove(selectedSong);
                }
            }
        }
        /// <summary>
        /// The dialog edits a clone, so Cancel leaves the listed song untouched; on OK the clone
        /// goes to the schedule's UpdateItem. The cursor and status bar are reset before ShowDialog
        /// because it blocks until the dialog closes.
        /// </summary>
        private void EditSong(object sender, RoutedEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            App.mainWindow.InitStatusBarProgress("Loading song", true);
            Song selectedSong = (Song)lv.SelectedItem;
            Song editSong = (Song)selectedSong.Clone();
            SongWindow songWin = new SongWindow(editSong);
            songWin.Owner = App.mainWindow;
            App.mainWindow.SetStatusBarText("");
            App.mainWindow.HideStatusBarProgress();
            System.Windows.Input.Mouse.OverrideCursor = null;
            if (songWin.ShowDialog() == true)
            {
                App.mainWindow.schedule.UpdateItem(editSong);
            }
        }
        /// <summary>
        /// Each selected song is added to the schedule through the same call.
        /// </summary>
        private void AddToSchedule(object sender, RoutedEventArgs e)
        {
            foreach (Song song in lv.SelectedItems)
            {
                App.mainWindow.schedule.AddScheduleItem(song, true);
            }
        }
        /// <summary>
        /// Case-insensitive substring match of an item's title against the search box, e.g. "grace"
        /// keeps "Amazing Grace"; an empty search keeps every item. Items must be ScheduleItemBase.
        /// </summary>
        public virtual bool Contains(object item)
        {
            ScheduleItemBase scheduleItem = item as ScheduleItemBase;
            string itemTitle = scheduleItem.Title.ToLower();
            return itemTitle.Contains(SearchText.Text.ToLower());
        }


        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Reassigning the filter re-evaluates every item on each keystroke.
            lv.Items.Filter = Contains;
        }
        private void lv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Song song = (Song)lv.SelectedItem;
            
            //If we're in design mode this object won't exist and cause the error dialog to appear
            if (previewTitle != null) 
            {
                // No selection clears the preview fields and empties the preview document.
                if (song != null)
                {
                    previewTitle.Text = song.Title;
                    previewWrittenBy.Text = song.WrittenBy;
                    previewDisplayText.Document = song.FlowDocument;
                }
                else
                {
                    previewTitle.Text = "";
                    previewWrittenBy.Text = "";
                    this.previewDisplayText.Document.Blocks.Clear();
                }
            }
        }
        private void ListViewItem_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                AddToSchedule(sender, new RoutedEventArgs());
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            NewSong();
        }
        private void PrintSong(object sender, RoutedEventArgs e)
        {
            Song selectedSong = (Song)lv.SelectedItem;
            selectedSong.Print();
        }
        /// <summary>
        /// The helpers are created only when the main window exists, and are kept in fields for the
        /// control's lifetime.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.mainWindow != null)
            {
                ListViewDragDropDataProvider dataProvider = new ListViewDragDropDataProvider(lv);
                dragHelper = new DragHelper(lv, dataProvider, App.mainWindow.gridMain);
                dropHelper = new DropHelper(typeof(Song), App.mainWindow.schedule.treeViewSchedule);
            }
        } 
    }
}
