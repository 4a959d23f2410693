using System;
using System.Text;
using System.Data.OleDb;
using System.Xml;
using System.Windows.Media;
using System.IO;
using System.Windows.Documents;
using System.Windows;
using System.Security;

namespace TelriTra.WorshipManager
{
    /// <summary>
    /// Describes a bible scripture item
    /// </summary>
    public class Bible : ScheduleItemBase
    {
        /// <summary>
        /// Kept as strings because they round-trip through XML attributes. The "0" defaults still
        /// parse as int in Load.
        /// </summary>
        private string version = "";
        private string booktitle = "";
        private string book = "0";
        private string chapter = "0";
        private string startverse = "0";
        private string endverse = "0";

        /// <summary>
        /// Gets of sets the booktitle
        /// </summary>
        public string BookTitle
        {
            get { return booktitle; }
            // BookTitle, Chapter and the verse setters rebuild Title and Footer, but Book and
            // Version do not. Set Version first or the footer will carry a stale version.
            set { booktitle = value; SetTitle(); }
        }

        /// <summary>
        /// Gets or sets the book id
        /// </summary>
        public string Book
        {
            get { return book; }
            set { book = value; }
        }

        /// <summary>
        /// Gets or sets the version string
        /// </summary>
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Gets or sets the chapter
        /// </summary>
        public string Chapter
        {
            get { return chapter; }
            set { chapter = value; SetTitle(); }
        }

        /// <summary>
        /// Gets or sets the first verse
        /// </summary>
        public string StartVerse
        {
            get { return startverse; }
            set { startverse = value; SetTitle(); }
        }

        /// <summary>
        /// Gets or sets the end verse
        /// </summary>
        public string EndVerse
        {
            get { return endverse; }
            set { endverse = value; SetTitle(); }
        }

        /// <summary>
        /// Constructs a new bible scripture item
        /// </summary>
        public Bible()
        {
            // New items take the global Bible defaults. Load later overrides only the background
            // image, background colour and fore colour.
            base.BackgroundImage = GlobalVars.global_BibleBackground;
            base.BackgroundColor = GlobalVars.global_BibleBackgroundColor;
            base.TextStyle = GlobalVars.global_BibleTextStyle;
            base.TextAlign = GlobalVars.global_BibleTextAlign;
            base.VerticalTextAlign = GlobalVars.global_BibleVerticalTextAlign;
            base.ForeColor = GlobalVars.global_BibleForeColor;
            base.FontFamily = GlobalVars.global_BibleFontFamily;
            base.FontSize = GlobalVars.global_BibleFontSize;
            base.MarginLeft = GlobalVars.global_BibleMonitorMarginLeft;
            base.MarginRight = GlobalVars.global_BibleMonitorMarginRight;
            base.MarginTop = GlobalVars.global_BibleMonitorMarginTop;
            base.MarginBottom = GlobalVars.global_BibleMonitorMarginBottom;
            base.OutlineColor = GlobalVars.global_BibleOutlineColor;
            base.ShadowColor = GlobalVars.global_BibleShadowColor;
        }

        /// <summary>
        /// Sets the title by joining the chapter and verse variable together.
        /// </summary>
        private void SetTitle()
        {
            // E.g. book "John", chapter "3", verses "16" to "17" gives "John 3 verse 16 to 17".
            base.Title = booktitle + " " + chapter + " verse " + startverse + " to " + endverse;

            base.Footer = base.Title + "\r\nScripture taken from the Holy Bible, " + version + " Version";
        }
        /// <summary>
        /// Loads the bible verses from a passage element and sets the properties accordingly
        /// </summary>
        /// <param name="data">XmlDocument passage element</param>
        public override void Load(XmlDocument data)
        {
            // Any missing attribute makes Attributes[...] null and throws. Colour attributes must
            // parse as bytes from 0 to 255.
            version = data.DocumentElement.Attributes["version"].Value;
            booktitle = data.DocumentElement.Attributes["booktitle"].Value;
            book = data.DocumentElement.Attributes["book"].Value;
            chapter = data.DocumentElement.Attributes["chapter"].Value;
            startverse = data.DocumentElement.Attributes["startverse"].Value;
            endverse = data.DocumentElement.Attributes["endverse"].Value;
            base.BackgroundImage = data.DocumentElement.Attributes["backgroundimage"].Value;
            base.BackgroundColor = Color.FromRgb(byte.Parse(data.DocumentElement.Attributes["backgroundcolorr"].Value), byte.Parse(data.DocumentElement.Attributes["backgroundcolorg"].Value), byte.Parse(data.DocumentElement.Attributes["backgroundcolorb"].Value));

            base.ForeColor = Color.FromRgb(byte.Parse(data.DocumentElement.Attributes["forecolorr"].Value), byte.Parse(data.DocumentElement.Attributes["forecolorg"].Value), byte.Parse(data.DocumentElement.Attributes["forecolorb"].Value));
            
            // The fields were set directly, bypassing the setters, so the title is built once here
            // with every value in place.
            SetTitle();

            // OLE DB binds "?" placeholders by position, so the AddWithValue calls must stay in
            // this order. BETWEEN is inclusive: verses 16 to 18 give three rows, and a start above
            // the end gives none.
            string sql = " SELECT Verse, TextData FROM BibleTable " +
                               " WHERE Book = ? AND Chapter = ? AND Verse BETWEEN ? AND ?";

            FlowDocument doc = new FlowDocument();
            Paragraph paragraph = new Paragraph();
            // The version string fills the {0} slot of the connection string template, choosing
            // the database.
            using (OleDbConnection conn = new OleDbConnection(string.Format(GlobalVars.global_BibleConn,version)))
            {
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                // Non-numeric book, chapter or verse text throws FormatException here.
                cmd.Parameters.AddWithValue("@Book", int.Parse(book));
                cmd.Parameters.AddWithValue("@Chapter", int.Parse(chapter));
                cmd.Parameters.AddWithValue("@StartVerse", int.Parse(startverse));
                cmd.Parameters.AddWithValue("@EndVerse", int.Parse(endverse));
                conn.Open();
                OleDbDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // The Verse column is read as a 16-bit integer. Each verse is written as a
                    // superscript "16." followed by its text and a line break.
                    Run runnumber = new Run(reader.GetInt16(0).ToString() + ".");
                    runnumber.Typography.Variants = FontVariants.Superscript;
                    paragraph.Inlines.Add(runnumber);
                    paragraph.Inlines.Add(reader.GetString(1));
                    paragraph.Inlines.Add(new LineBreak());
                }
                
                paragraph.FontWeight = FontWeights.Bold;
                doc.Blocks.Add(paragraph);

                // The whole document is serialised to XAML text, and that string becomes
                // DisplayText.
                TextRange tr = new TextRange(doc.ContentStart, doc.ContentEnd);
                MemoryStream ms = new MemoryStream();
                tr.Save(ms, DataFormats.Xaml);
                base.DisplayText = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                

                reader.Close();
            }
        }

        /// <summary>
        /// Gets the format needed to save the bible item to xml
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Writes the same attributes Load reads. The title and type are extra, and Load does
            // not read them back; it rebuilds the title itself. Text values are escaped, so a
            // quote or ampersand in them keeps the markup well-formed.
            return "<item  version='" + SecurityElement.Escape(version)  + "' book='" + book + "' booktitle='" + SecurityElement.Escape(booktitle) + "' chapter='" + chapter +
                   "' startverse='" + startverse + "' endverse='" + endverse + "' title='" + SecurityElement.Escape(Title) + "'" +
                   " backgroundimage='" + SecurityElement.Escape(base.BackgroundImage) + "' backgroundcolorr='" + base.BackgroundColor.R.ToString() + "' backgroundcolorg='" + base.BackgroundColor.G.ToString() + "' backgroundcolorb='" + base.BackgroundColor.B.ToString() + "' " 
                    + "forecolorr='" + base.ForeColor.R.ToString() + "' forecolorg='" + base.ForeColor.G.ToString() + "' forecolorb='" + base.ForeColor.B.ToString() + "' " 
                    + "type='" + this.GetType().ToString() + "' />";
        }
    }

    /// <summary>
    /// Represents a single verse.
    /// </summary>
    public class Verse
    {
        private string _text;
        private int _number;

        /// <summary>
        /// Initialises a new <see cref="Verse" /> class.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="text"></param>
        public Verse(int number, string text)
        {
            _text = text;
            _number = number;
        }

        /// <summary>
        /// Gets or sets the text value for this instance.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// Gets or sets the index number for this instance.
        /// </summary>
        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }
        /// <summary>
        /// Returns only the text, so lists bound to verses show the text without its number.
        /// </summary>
        public override string ToString()
        {
            return _text; 
        }
    }

    /// <summary>
    /// Contains a series of Verse objects.
    /// </summary>
    public class VersesCollection : System.Collections.ObjectModel.ObservableCollection<Verse>
    {
        private string _bibleversion;
        private int _book;
        private int _chapter;

        /// <summary>
        /// Initialises a new <see cref="VersesCollection" /> class.
        /// </summary>
        public VersesCollection()
        {

        }

        /// <summary>
        /// Initialises a new <see cref="VersesCollection" /> class.
        /// </summary>
        public VersesCollection(string BibleVersion, int Book, int Chapter)
        {
            Update(BibleVersion, Book, Chapter);
        }

        /// <summary>
        /// Updates the collection with the verses from the specified bible version
        /// </summary>
        /// <param name="BibleVersion">The bible version filename</param>
        /// <param name="Book">The book id</param>
        /// <param name="Chapter">The chapter id</param>
        public void Update(string BibleVersion, int Book, int Chapter)
        {
            // The values are stored so the parameterless Update can reload the same chapter.
            _bibleversion = BibleVersion;
            _book = Book;
            _chapter = Chapter;
            Update();
        }

        /// <summary>
        /// Updates the collection with the verses from the current bible version, book and chapter
        /// </summary>
        private void Update()
        {
            // Cleared before querying, so a failed open or read leaves the collection empty or
            // partly filled.
            Clear();
            // Loads every verse of the chapter, with no verse range.
            string sql = "SELECT Verse, TextData FROM BibleTable WHERE Book = " + _book.ToString() + " AND Chapter = " + _chapter.ToString();
            using (OleDbConnection conn = new OleDbConnection(string.Format(GlobalVars.global_BibleConn , _bibleversion)))
            {
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                conn.Open();
                OleDbDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    this.Add(new Verse(reader.GetInt16(0), reader.GetString(1)));
                }
                reader.Close();
            }
        }
    }
}
