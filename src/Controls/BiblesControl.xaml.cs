using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.IO;
using System.Data.OleDb;

namespace TelriTra.WorshipManager.Controls
{
    public partial class BiblesControl : System.Windows.Controls.UserControl
    {
        public VersesCollection Verses = new VersesCollection();
        private string _connectionstring = "";
        
        public BiblesControl()
        {   
            InitializeComponent();

            // Get the list of verses to fill the list view
            Verses = (VersesCollection)(this.Resources["Verses"] as ObjectDataProvider).Data;

            // Runs after InitializeComponent because it fills the combo boxes; selecting a version
            // then loads the books, chapters and verses in turn.
            GetBibles();
        }

        /// <summary>
        /// Search for and add the Bible versions to the combo box
        /// </summary>
        private void GetBibles()
        {
            BibleVersions.BeginInit();
            BibleVersions.Items.Clear();

            int defaultSelection = 0;
            try
            {
                // Looks for *.bible files in the Bibles folder next to the executable. If the
                // folder is missing, the exception is caught and the version list stays empty.
                string[] bibles = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + @"Bibles", "*.bible");

                for (int i = 0; i < bibles.Length; i++)
                {
                    // get the bible name
                    string strBible = bibles[i];
                    // get the file name only
                    string strName = System.IO.Path.GetFileNameWithoutExtension(strBible);
                    // set the tag as the full bible file path
                    ComboBoxItem item = new ComboBoxItem(strName, strBible);
                    BibleVersions.Items.Add(item);

                    // if this is the default one keep index
                    if (strName.ToLower() == GlobalVars.global_BibleDefault.ToLower())
                        defaultSelection = i;
                }
            }
            catch
            {
            }

            BibleVersions.EndInit();


            // Setting SelectedIndex raises BibleVersions_SelectionChanged, which loads the books.
            if (BibleVersions.Items.Count > 0)
                BibleVersions.SelectedIndex = defaultSelection;
        }

        /// <summary>
        /// Adds the selected items to the schedule list box
        /// </summary>
        private void AddToSchedule(object sender, RoutedEventArgs e)
        {
            //add the selected items to the schedule

            if (lv.Items.Count > 0)
            {
                
                // get the start verse
                int userStart;
                int userEnd;
                // get the first verse in the list 
                int firstVerse = ((Verse)lv.Items[0]).Number;
                // get the last verse in the list 
                int lastVerse = ((Verse)lv.Items[lv.Items.Count-1]).Number;

                // Start is checked before End because the End checks compare against userStart.
                if (int.TryParse(StartVerse.Text, out userStart))
                {
                    if (userStart < firstVerse)
                    {
                        MessageBox.Show("Start verse must not be less than " + firstVerse, GlobalVars.global_AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    else if (userStart > lastVerse)
                    {
                        MessageBox.Show("Start verse must not be greater than " + lastVerse, GlobalVars.global_AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("Start verse must be a number", GlobalVars.global_AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                
                if (int.TryParse(EndVerse.Text, out userEnd))
                {
                    // check that the end verse is greater than the start verse
                    if (userEnd < userStart)
                    {
                        MessageBox.Show("End verse must not be less than the start verse", GlobalVars.global_AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    else if ( userEnd < firstVerse)
                    {
                        MessageBox.Show("End verse must not be less than " + firstVerse, GlobalVars.global_AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    else if ( userEnd > lastVerse)
                    {
                        MessageBox.Show("End verse must not be greater than " + lastVerse, GlobalVars.global_AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("End verse must be a number", GlobalVars.global_AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                Bible newBible = new Bible();
                // Book and chapter take their numeric Tag values, and the book title comes from
                // the display text.
                ComboBoxItem chapterItem = (ComboBoxItem)Chapters.Items[Chapters.SelectedIndex];
                ComboBoxItem bookItem = (ComboBoxItem)Books.Items[Books.SelectedIndex];

                newBible.Version = BibleVersions.SelectedItem.ToString();
                newBible.Book = bookItem.Tag.ToString();
                newBible.BookTitle = bookItem.ToString();
                newBible.Chapter = chapterItem.Tag.ToString();
                newBible.StartVerse = StartVerse.Text;
                newBible.EndVerse = EndVerse.Text;

                Verse verse;
                FlowDocument tempFlowDoc = new FlowDocument();
                Paragraph paragraph = new Paragraph();
                // Item index n-1 must hold verse n, so the list has to start at verse 1 with no
                // gaps; for verses 3 to 5 the loop reads indexes 2, 3 and 4.
                for (int i = int.Parse(StartVerse.Text) - 1; i < int.Parse(EndVerse.Text); i++)
                {
                    verse = (Verse)lv.Items[i];
                    // Each verse starts with its number and a period in superscript, and ends with
                    // a line break. The whole passage is bold.
                    Run lbl = new Run(verse.Number.ToString() + "."); // removed space after . for normal
                    lbl.Typography.Variants = FontVariants.Superscript;
                    paragraph.Inlines.Add(lbl);
                    paragraph.Inlines.Add(verse.Text);
                    paragraph.Inlines.Add(new LineBreak());
                }

                paragraph.FontWeight = FontWeights.Bold;
                tempFlowDoc.Blocks.Add(paragraph);

                // The passage is stored in DisplayText as XAML text rather than as a FlowDocument.
                TextRange tr = new TextRange(tempFlowDoc.ContentStart, tempFlowDoc.ContentEnd);
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                tr.Save(ms, DataFormats.Xaml);
                newBible.DisplayText = Encoding.UTF8.GetString(ms.ToArray()); 

                App.mainWindow.schedule.AddScheduleItem(newBible, true);
            }
            else
            {
                MessageBox.Show("Unexpected error: No verses are available for selection", GlobalVars.global_AppName, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            
        }

        /// <summary>
        /// Populate the book list for the chosen Bible version
        /// </summary>
        private void BibleVersions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Books.BeginInit();
            Books.Items.Clear();

            // The selected version's string form is inserted into the connection string template.
            _connectionstring = string.Format(GlobalVars.global_BibleConn, e.AddedItems[0].ToString());

            string commandString =
              "SELECT Distinct Book, BookTitle FROM BibleTable";

            using (OleDbConnection conn = new OleDbConnection(_connectionstring))
            {

                OleDbCommand command = new OleDbCommand(commandString, conn);
                conn.Open();
                OleDbDataReader dbreader = command.ExecuteReader();

                while (dbreader.Read())
                {
                    // Column 1 is the book title to display, and column 0 the Int16 book number
                    // kept in the Tag.
                    ComboBoxItem item = new ComboBoxItem(dbreader.GetString(1), dbreader.GetInt16(0));
                    Books.Items.Add(item);
                }
                dbreader.Close();
            }

            Books.EndInit();

            // Select the first book
            Books.SelectedIndex = 0;
                        
        }

        /// <summary>
        /// Populate the chapter list for the selected book
        /// </summary>
        private void Books_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Chapters.BeginInit();
            Chapters.Items.Clear();

            // get the new selection
            if (e.AddedItems.Count > 0)
            {
                ComboBoxItem newBook = (ComboBoxItem)e.AddedItems[0];

                string commandString =
                  "SELECT Distinct Chapter FROM BibleTable WHERE Book = ?";

                using (OleDbConnection conn = new OleDbConnection(_connectionstring))
                {

                    OleDbCommand command = new OleDbCommand(commandString, conn);
                    // OleDb binds ? placeholders by position, so the parameter name has no effect.
                    command.Parameters.AddWithValue("?", newBook.Tag);
                    conn.Open();
                    OleDbDataReader dbreader = command.ExecuteReader();

                    while (dbreader.Read())
                    {
                        // The chapter number is both the display text and the Tag, and
                        // Chapters_SelectionChanged parses the display text.
                        ComboBoxItem item = new ComboBoxItem(dbreader.GetInt16(0).ToString(),  dbreader.GetInt16(0));
                        Chapters.Items.Add(item);
                    }
                    dbreader.Close();
                }
            }

            Chapters.EndInit();

            // Select the first chapter
            if (Chapters.Items.Count > 0)
                Chapters.SelectedIndex = 0;
                        
        }

        /// <summary>
        /// Update the Verse list to cotain the aquired verses
        /// </summary>
        private void Chapters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler ignores clearing the chapter list, which raises SelectionChanged with no
            // added items.
            if (e.AddedItems.Count > 0)
            {
                ComboBoxItem chapterCBI = (ComboBoxItem)e.AddedItems[0];
                ComboBoxItem bookCBI = (ComboBoxItem)Books.Items[Books.SelectedIndex];
                Verses.Update(BibleVersions.SelectedItem.ToString(), Int32.Parse(bookCBI.Tag.ToString()), Int32.Parse(chapterCBI.Contents));

                // select the first verse in the list
                if (lv.Items.Count > 0)
                    lv.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// When clicking on a verse in the search panel - update the information, including the
        /// start and finish verse numbers for use when adding a selection of verses to the schedule
        /// </summary>
        private void lv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 0 means not set yet. With nothing selected, both boxes show 0.
            int start = 0;
            int end = 0;
            // When selecting a verse
            if (lv.SelectedItems.Count > 0)
            {
                Verse tempVerse;
                // Takes the lowest and highest selected numbers, so selecting verses 7, 3 and 5
                // gives 3 to 7, including any unselected verses in between.
                foreach (object verseItem in lv.SelectedItems)
                {
                    tempVerse = (Verse)verseItem;
                    
                    // if the start is 0 then this must be the first (unless 0 is the number)
                    if (start == 0)
                        start = tempVerse.Number;
                    // if not 0 then check that this verse is lower
                    else if (start > tempVerse.Number)
                        start = tempVerse.Number;

                    // if the end is 0 then this must be the first (unless 0 is the number)
                    if (end == 0)
                        end = tempVerse.Number;
                    // if not 0 then check that this verse is greater
                    else if (end < tempVerse.Number)
                        end = tempVerse.Number;

                }

                
            }
            StartVerse.Text = start.ToString();
            EndVerse.Text = end.ToString();
        }
        
    }
}
