using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace TelriTra.WorshipManager
{
    /// <summary>
    /// Placed in a menu, it shows the files opened lately as entries of that menu, right after
    /// itself: newest first, each path once, at most nine.
    /// </summary>
    public class RecentFileList : Separator
    {
        private const int MaxFiles = 9;
        private List<string> _files = new List<string>();
        private List<MenuItem> _entries = new List<MenuItem>();
        private string _persistFile = null;

        public class MenuClickEventArgs : EventArgs
        {
            private string _filepath;

            public MenuClickEventArgs(string Filepath)
            {
                _filepath = Filepath;
            }

            public string Filepath
            {
                get { return _filepath; }
            }
        }

        /// <summary>
        /// Raised when one of the entries is clicked.
        /// </summary>
        public event EventHandler<MenuClickEventArgs> MenuClick;

        public RecentFileList()
        {
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Keeps the list in an XML file in the user's application-data folder, so it survives
        /// a restart, and shows what that file holds.
        /// </summary>
        public void UseXmlPersister()
        {
            _persistFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                GlobalVars.global_AppName, "RecentFileList.xml");
            _files.Clear();
            if (File.Exists(_persistFile))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(_persistFile);
                foreach (XmlNode file in doc.SelectNodes("/recentfiles/file"))
                {
                    _files.Add(file.InnerText);
                }
            }
            ShowEntries();
        }

        /// <summary>
        /// Puts the path first, removing it from further down the list.
        /// </summary>
        public void InsertFile(string filepath)
        {
            _files.RemoveAll(f => string.Equals(f, filepath, StringComparison.OrdinalIgnoreCase));
            _files.Insert(0, filepath);
            if (_files.Count > MaxFiles)
            {
                _files.RemoveRange(MaxFiles, _files.Count - MaxFiles);
            }
            if (_persistFile != null)
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("recentfiles");
                doc.AppendChild(root);
                foreach (string file in _files)
                {
                    root.AppendChild(doc.CreateElement("file")).InnerText = file;
                }
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_persistFile));
                doc.Save(_persistFile);
            }
            ShowEntries();
        }

        private void ShowEntries()
        {
            ItemsControl menu = (ItemsControl)this.Parent;
            foreach (MenuItem entry in _entries)
            {
                menu.Items.Remove(entry);
            }
            _entries.Clear();
            int index = menu.Items.IndexOf(this);
            for (int i = 0; i < _files.Count; i++)
            {
                string filepath = _files[i];
                MenuItem entry = new MenuItem();
                // The number is the access key; underscores in the path are doubled to show as
                // they are.
                entry.Header = "_" + (i + 1) + " " + filepath.Replace("_", "__");
                entry.Click += (s, e) =>
                {
                    if (MenuClick != null)
                    {
                        MenuClick(this, new MenuClickEventArgs(filepath));
                    }
                };
                menu.Items.Insert(index + 1 + i, entry);
                _entries.Add(entry);
            }
        }
    }
}
