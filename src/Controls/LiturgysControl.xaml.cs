/*
 * Lists liturgies from a LiturgyCollection bound as the DataContext, and lets the user sort,
 * filter, preview, create, edit, delete, print and add them to the main window's schedule. The
 * last clicked column header and its direction are kept in fields, so header clicks and NewLiturgy
 * sort the same way and a newly added liturgy lands in the current order. Drag and drop from the
 * list onto the schedule tree view is wired up in the Loaded handler, and only once App.mainWindow
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Documents;
using System.Data.OleDb;
using System.Windows.Input;
using System.Windows.Markup;
using TelriTra.WorshipManager.Windows;


namespace TelriTra.WorshipManager.Controls
{
    public partial class LiturgysControl : UserControl
    {
        /// <summary>
        /// Null until a header is clicked; NewLiturgy then falls back to sorting by the first
        /// column.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;

        /// <summary>
        /// Created only outside design mode, so it stays null in the designer.
        /// </summary>
        public LiturgyCollection Liturgys;
        private DragHelper dragHelper;
        private DropHelper dropHelper;

        
        public LiturgysControl()
        {   
            InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Liturgys = new LiturgyCollection();
                this.DataContext = Liturgys;
            }

            // Resetting to -1 before 0 makes the move to the first item raise SelectionChanged, so
            // lv_SelectionChanged fills the preview.
            if (lv.Items.Count > 0 )
            {
                lv.SelectedIndex = -1;
                lv.SelectedIndex = 0;
            }
        }

        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked =  e.OriginalSource as GridViewColumnHeader;
            // The Padding header is the filler area past the last column and has no column to sort
            // by.
            if (headerClicked != null &&
                headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction;
                // A different header always starts ascending, and a repeat click flips the
                // direction: Title gives ascending, Title again gives descending, then Author
                // gives ascending.
                if (headerClicked != _lastHeaderClicked)
                    direction = ListSortDirection.Ascending;
                else
                {
                    if (_lastDirection == ListSortDirection.Ascending)
                        direction = ListSortDirection.Descending;
                    else
                        direction = ListSortDirection.Ascending;
                }

                // The header text is used as the sort property path, so each header must match a
                // Liturgy property name.
                string header = headerClicked.Column.Header as string;
                Sort(header, direction);

                if (direction == ListSortDirection.Ascending)
                    headerClicked.Column.HeaderTemplate =
                      Resources["HeaderTemplateArrowUp"] as DataTemplate;
                else
                    headerClicked.Column.HeaderTemplate =
                      Resources["HeaderTemplateArrowDown"] as DataTemplate;

                // Removes the arrow from the previously sorted column so that only one column
                // shows one.
                if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
                    _lastHeaderClicked.Column.HeaderTemplate = null;

                _lastHeaderClicked = headerClicked;
                _lastDirection = direction;
            }
        }

        /// <summary>
        /// Sorts the list of liturgies according to the column chosen
        /// </summary>
        /// <param name="sortBy">Title of the field to sort by</param>
        /// <param name="direction">Ascending or Decending order</param>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            //sort the list ascending or descending by the chosen field
            ICollectionView dataView =
              CollectionViewSource.GetDefaultView(lv.ItemsSource);

            // Clearing first keeps a single sort key, the chosen column.
            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        
        /// <summary>
        /// Adds a New blank Liturgy to the collection 
        /// and opens the Liturgy dialog
        /// </summary>
        public void NewLiturgy()
        {
            Liturgy newLiturgy = new Liturgy();

            LiturgyWindow liturgyWin = new LiturgyWindow(newLiturgy);
            liturgyWin.Owner = App.mainWindow;

            // The liturgy joins the collection only if the dialog returns true; a cancelled new
            // liturgy is discarded.
            if (liturgyWin.ShowDialog().Value)
            {
                Liturgys.Add(newLiturgy);

                // Re-applies the current sort, or sorts ascending by the first column if no header
                // has been clicked, so the new item sits in its sorted place before it is selected
                // and scrolled to.
                string header = gv.Columns[0].Header as string;
                if (_lastHeaderClicked != null)
                    header = _lastHeaderClicked.Column.Header as string;

                Sort(header, _lastDirection);

                lv.SelectedItem = newLiturgy;
                lv.ScrollIntoView(newLiturgy);
            }
        }

        /// <summary>
        /// Delete the selected Liturgy from the collection
        /// </summary>
        private void DeleteLiturgy(object sender, RoutedEventArgs e)
        {
            Liturgy selectedLiturgy = (Liturgy)lv.SelectedItem;
            // The liturgy is removed from the list only when its Delete call returns true.
            if (MessageBox.Show("'" + selectedLiturgy.Title + "' will be deleted permanantly", GlobalVars.global_AppName, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
                if (selectedLiturgy.Delete())
                    Liturgys.Remove(selectedLiturgy);
        }

        /// <summary>
        /// Opens the selected Liturgy and allows the user to edit the item
        /// </summary>
        private void EditLiturgy(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers only building the window and is cleared before the modal
            // dialog opens.
            Mouse.OverrideCursor = Cursors.Wait;

            Liturgy selectedLiturgy = (Liturgy)lv.SelectedItem;
            // The dialog edits a clone, so cancelling leaves the listed liturgy unchanged; on OK
            // the clone is passed to the schedule's UpdateItem.
            Liturgy editLiturgy = (Liturgy)selectedLiturgy.Clone();
            LiturgyWindow LiturgyWin = new LiturgyWindow(editLiturgy);
            LiturgyWin.Owner = App.mainWindow;

            Mouse.OverrideCursor = null;

            if (LiturgyWin.ShowDialog() == true)
            {
                App.mainWindow.schedule.UpdateItem(editLiturgy);
            }
        }

        /// <summary>
        /// Adds the selected items to the schedule list box
        /// </summary>
        private void AddToSchedule(object sender, RoutedEventArgs e)
        {
            //add the selected items to the schedule
            
            foreach (Liturgy liturgy in lv.SelectedItems)
            {
                // Each selected liturgy is added in turn, in the order of SelectedItems.
                App.mainWindow.schedule.AddScheduleItem(liturgy, true);
            }
        }

        /// <summary>
        /// Filter the Search textbox
        /// </summary>
        public virtual bool Contains(object item)
        {
            ScheduleItemBase bItem = item as ScheduleItemBase;
            // The match is a case-insensitive substring test on the title, so an empty search box
            // matches every item.
            string itemTitle = bItem.Title.ToLower();
            return itemTitle.Contains(SearchText.Text.ToLower());
            
        }

        /// <summary>
        /// Filter the Search textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Assigning the filter again on each keystroke makes the view re-test every item
            // against the current search text.
            lv.Items.Filter = new Predicate<object>(Contains);
        }

        /// <summary>
        /// When clicking on a liturgy in the list - show its title, author and text in the preview
        /// </summary>
        private void lv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Liturgy lit = (Liturgy)lv.SelectedItem;
            
            // Does nothing while the preview elements are not available.
            if (previewTitle != null)
            {
                if (lit != null)
                {
                    previewTitle.Text = lit.Title;
                    previewWrittenBy.Text = lit.WrittenBy;
                    previewDisplayText.Document = lit.FlowDocument;
                }
                else
                {
                    previewTitle.Text = "";
                    previewWrittenBy.Text = "";
                    // With no selection the preview is emptied by clearing its current document
                    // rather than replacing it.
                    previewDisplayText.Document.Blocks.Clear();
                }
            }
        }

        private void ListViewItem_KeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Enter on a list item adds the current selection to the schedule, just as
            // the add button does.
            if (e.Key == Key.Enter)
                AddToSchedule(sender, new RoutedEventArgs());
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            NewLiturgy();
        }

        private void PrintLiturgy(object sender, RoutedEventArgs e)
        {
            Liturgy selectedLit = (Liturgy)lv.SelectedItem;
            selectedLit.Print();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // set up the drag and drop items
            if (App.mainWindow != null)
            {
                // The list is the drag source over the main grid, and the schedule tree view is
                // the drop target, accepting only Liturgy items.
                ListViewDragDropDataProvider provider = new ListViewDragDropDataProvider(this.lv);
                this.dragHelper = new DragHelper(this.lv, provider, App.mainWindow.gridMain);

                this.dropHelper = new DropHelper(typeof(Liturgy), App.mainWindow.schedule.treeViewSchedule);
            }
        }
    }
}
