using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media;
using System.Xml;

namespace TelriTra.WorshipManager
{
    /// <summary>
    /// A picture or colour shown with no text.
    /// </summary>
    public class Background : ScheduleItemBase
    {
        /// <summary>
        /// For an item read back from a schedule file by Load.
        /// </summary>
        public Background()
        {
        }

        /// <summary>
        /// A picture background is titled with its file name; colour backgrounds get their title
        /// from the caller.
        /// </summary>
        public Background(string BackgroundImage, Color BackgroundColor)
        {
            base.BackgroundImage = BackgroundImage;
            base.BackgroundColor = BackgroundColor;
            if (!string.IsNullOrEmpty(BackgroundImage))
            {
                base.Title = System.IO.Path.GetFileName(BackgroundImage);
            }
        }

        /// <summary>
        /// Reads the attributes that ToString writes.
        /// </summary>
        public override void Load(XmlDocument data)
        {
            base.Title = data.DocumentElement.Attributes["title"].Value;
            base.BackgroundImage = data.DocumentElement.Attributes["backgroundimage"].Value;
            base.BackgroundColor = Color.FromRgb(byte.Parse(data.DocumentElement.Attributes["backgroundcolorr"].Value), byte.Parse(data.DocumentElement.Attributes["backgroundcolorg"].Value), byte.Parse(data.DocumentElement.Attributes["backgroundcolorb"].Value));
        }

        public override string ToString()
        {
            return "<item title='" + System.Security.SecurityElement.Escape(Title) + "' backgroundimage='" + System.Security.SecurityElement.Escape(base.BackgroundImage) + "' backgroundcolorr='" + base.BackgroundColor.R.ToString() +
                   "' backgroundcolorg='" + base.BackgroundColor.G.ToString() + "' backgroundcolorb='" + base.BackgroundColor.B.ToString() +
                   "' type='" + this.GetType().ToString() + "' />";
        }
    }

    /// <summary>
    /// The picture backgrounds of one folder.
    /// </summary>
    public class BackgroundCollection : ObservableCollection<Background>
    {
        private string _path = "";

        /// <summary>
        /// Setting the folder fills the collection with one background per picture in it: the
        /// .jpg and .bmp files that the Browse dialog offers.
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                _path = value;
                this.Clear();
                foreach (string file in Directory.GetFiles(_path))
                {
                    string extension = System.IO.Path.GetExtension(file).ToLower();
                    if (extension == ".jpg" || extension == ".bmp")
                    {
                        this.Add(new Background(file, Colors.Black));
                    }
                }
            }
        }
    }
}
