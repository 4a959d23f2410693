/*
 * Holds a worship service schedule as a two-level WPF tree: top-level nodes are sections with no
 * Tag, and their children carry a ScheduleItemBase in Tag. LoadSchedule rebuilds the tree from an
 * XML file through AddSection and AddScheduleItem, and ToString turns the tree back into that XML
 * for Save, ToHTMLString and the template files. Three fields are shared by nearly every method:
 * filenameandpath names the backing file, isdirty records unsaved edits, and nowdisplaying marks
 * the item that GetNextItem advances from. Selecting an item raises OnScheduleItemAfterSelect, and
 * UpdateItem pushes an edited song or liturgy back into the tree, the display control and the main
 * window's lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Xml;
using Microsoft.Win32;
using System.IO;
using System.Xml.Xsl;
using System.Windows.Documents;
using TelriTra.WorshipManager.Windows;
using System.Windows.Xps.Packaging;

namespace TelriTra.WorshipManager.Controls
{
    /// <summary>
    /// Interaction logic for ScheduleControl.xaml
    /// </summary>
    public partial class ScheduleControl : UserControl
    {
        public ScheduleControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empty means the schedule has no file yet: Save() then asks for a location, and title,
        /// print and XML names come out blank.
        /// </summary>
        private string filenameandpath = "";

        /// <summary>
        /// Always an item node, never a section. It is set when an item is selected or advanced to,
        /// and it is cleared on Delete and on load because the node may no longer be in the tree.
        /// </summary>
        private TreeViewItem nowdisplaying = null;
        /// <summary>
        /// Set by adding, deleting and renaming. Cleared only after a successful Save(string) or
        /// LoadSchedule.
        /// </summary>
        private bool isdirty = false;

        /// <summary>
        /// The setter stores the path only; it does not refresh the title bar or the dirty flag.
        /// </summary>
        public string FileNameAndPath
        {
            get { return filenameandpath; }
            set { filenameandpath = value; }
        }

        public string FileName
        {
            get {
                string r = filenameandpath;
                // An unsaved schedule returns the empty string unchanged; otherwise only the name
                // with its extension is returned, e.g. a path ending "Easter.bswms" gives
                // "Easter.bswms".
                if (r.Length > 0)
                {
                    r = System.IO.Path.GetFileName(filenameandpath);
                }
                return r;
            }
        }

        public bool IsDirty
        {
            get { return isdirty; }
            set { isdirty = value; }
        }

        /// <summary>
        /// Every tree node whose tag matches is replaced, so a song placed twice in the schedule is
        /// updated in both places. The display control and the main window list are then refreshed
        /// the same way.
        /// </summary>
        public void UpdateItem(ScheduleItemBase item)
        {
            Mouse.OverrideCursor = Cursors.Wait; 
            // Find the item and update tag (and title)

            foreach (TreeViewItem h in treeViewSchedule.Items)
            {
                foreach (TreeViewItem s in h.Items)
                {
                    ScheduleItemBase q = (ScheduleItemBase)s.Tag;
                    // Both the ID and the runtime type must match, so a song and a liturgy that
                    // share an ID number are kept apart.
                    if (q.ID == item.ID && q.GetType() == item.GetType())
                    {
                        s.Tag = item;
                    }
                }
            }
            DisplayControl d = App.mainWindow.SetupDisplayControl.DisplayControl;
            // Is it on the display?
            if (d.CurrentItem.ID == item.ID && d.CurrentItem.GetType() == item.GetType())
            {
                d.SetCurrentItem(item, 1);
            }

            // The full type name is compared with the GlobalVars constants; Bible and Background
            // items need no list refresh and fall through.
            switch (item.GetType().ToString())
            {
                case GlobalVars.const_SongType:
                    foreach (Song x in App.mainWindow.Songs.Songs)
                    {
                        if (x.ID == item.ID)
                        {
                            // Doing this forces the listview details to refresh
                            int i = App.mainWindow.Songs.lv.SelectedIndex;
                            // The item is reinserted at its old position j, so the list order is
                            // kept while the entry object is swapped.
                            int j = App.mainWindow.Songs.Songs.IndexOf(x);
                            App.mainWindow.Songs.Songs.Remove(x);
                            App.mainWindow.Songs.Songs.Insert(j, (Song)item);
                            App.mainWindow.Songs.lv.SelectedIndex = i;
                            // The loop leaves at once because the collection it is enumerating has
                            // just been changed.
                            break;
                        }
                    }
                    break;
                case GlobalVars.const_LiturgyType:
                    foreach (Liturgy x in App.mainWindow.Liturgys.Liturgys)
                    {
                        if (x.ID == item.ID)
                        {
                            // Doing this forces the listview details to refresh
                            int i = App.mainWindow.Liturgys.lv.SelectedIndex;
                            int j = App.mainWindow.Liturgys.Liturgys.IndexOf(x);
                            App.mainWindow.Liturgys.Liturgys.Remove(x);
                            App.mainWindow.Liturgys.Liturgys.Insert(j, (Liturgy)item);
                            App.mainWindow.Liturgys.lv.SelectedIndex = i;
                            break;
                        }
                    }
                    break;
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Index 0 places the item at the top of the target section.
        /// </summary>
        public void AddScheduleItem(ScheduleItemBase item, bool selected)
        {
            AddScheduleItem(item, selected, 0);
        }

        /// <summary>
        /// The target section is the selected section, the parent of a selected item, or the first
        /// section when nothing is selected. An empty tree gets a "New section" first. LoadSchedule
        /// passes the section's current count so that items append in file order.
        /// </summary>
        public void AddScheduleItem(ScheduleItemBase item, bool selected, int index)
        {
            if(treeViewSchedule.Items.Count==0)
            {
                AddSection("");
            }
            TreeViewItem s = (TreeViewItem)treeViewSchedule.SelectedItem;
            if (s == null)
            {
                s = (TreeViewItem)treeViewSchedule.Items[0];
            }

            if (!IsTopLevel(s))
            {
                // An item cannot hold children, so the new item goes into the selected item's
                // section.
                s = (TreeViewItem)s.Parent;
            }

            TreeViewItem i = new TreeViewItem();
            i.Header = item.Title;
            i.Tag = item;
            TreeViewItemProps.SetItemType(i, item.GetType().ToString());

            s.Items.Insert(index, i);
            i.BringIntoView();
            if (selected)
            {
                i.IsSelected = true;
            }
            isdirty = true;
        }

        /// <summary>
        /// Removing a section removes its items with it. GetNextItem then picks a new item starting
        /// from whatever is selected after the removal.
        /// </summary>
        public void Delete(){
            TreeViewItem s = (TreeViewItem)treeViewSchedule.SelectedItem;
            if (s != null)
            {
                if (IsTopLevel(s))
                {
                    treeViewSchedule.Items.Remove(s);
                }
                else
                {
                    TreeViewItem t = (TreeViewItem)s.Parent;
                    t.Items.Remove(s);
                }
                nowdisplaying = null;
                GetNextItem();
                SetToolBarButtons();
                isdirty = true;
            }
        }

        /// <summary>
        /// The decision rests only on Tag: AddSection never sets one, while AddScheduleItem always
        /// does, so any node with a null Tag counts as a section.
        /// </summary>
        private bool IsTopLevel(TreeViewItem item)
        {
            bool r = true;
            if(item.Tag!=null)
            {
                r = false;
            }
            return r;
        }

        /// <summary>
        /// The XML from ToString is run through Reports\Service.xslt in the application folder, and
        /// the stylesheet's own output settings shape the HTML text that is returned.
        /// </summary>
        public string ToHTMLString()
        {
            StringBuilder sb = new StringBuilder();
            XslCompiledTransform xslt_transform = new XslCompiledTransform();
            xslt_transform.Load(AppDomain.CurrentDomain.BaseDirectory + "Reports\\Service.xslt");

            XmlDocument document = new XmlDocument();
            document.LoadXml(this.ToString());
            MemoryStream ms = new MemoryStream();
            xslt_transform.Transform(document, null, ms);
            var writer = XmlWriter.Create(sb, xslt_transform.OutputSettings);
            xslt_transform.Transform(document, null, writer);
            return sb.ToString();
        }

        /// <summary>
        /// Produces &lt;service name=...&gt; holding one &lt;section name=...&gt; per top-level
        /// node, with each item's own XML text inside. For example, "Easter.bswms" with a section
        /// "Opening" gives &lt;service name="Easter"&gt;&lt;section
        /// name="Opening"&gt;…&lt;/section&gt;&lt;/service&gt;. LoadSchedule reads back only
        /// &lt;item&gt; elements with type and id attributes.
        /// </summary>
        public override string ToString()
        {
            XmlDocument doc = new XmlDocument();
            // Create the root element
            XmlElement el = doc.CreateElement("service");
            XmlAttribute at = doc.CreateAttribute("name");
            // The name is the file name without its extension, so it is empty for a schedule that
            // has never been saved.
            at.Value = System.IO.Path.GetFileNameWithoutExtension(filenameandpath);
            el.Attributes.Append(at);
            doc.AppendChild(el);
            foreach (TreeViewItem section in treeViewSchedule.Items)
            {
                // Create root section node
                XmlElement ch = doc.CreateElement("section");
                XmlAttribute at2 = doc.CreateAttribute("name");
                at2.Value = section.Header.ToString();
                ch.Attributes.Append(at2);
                el.AppendChild(ch);
                foreach (TreeViewItem item in section.Items)
                {
                    XmlDocumentFragment docfrag = doc.CreateDocumentFragment();
                    // Setting InnerXml parses the item's text, so an item whose ToString is not
                    // well-formed XML makes this throw an XmlException.
                    docfrag.InnerXml = item.Tag.ToString();
                    ch.AppendChild(docfrag);
                }
            }
            return doc.OuterXml;
        }

        /// <summary>
        /// With no current path a plain save dialog is shown, and cancelling it leaves the path,
        /// the file and the dirty flag unchanged. Otherwise the current file is overwritten.
        /// </summary>
        public void Save()
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            if (filenameandpath.Length == 0)
            {
                bool? result = saveFileDialog1.ShowDialog();
                if ((bool)result && result!=null)
                {
                    this.Save(saveFileDialog1.FileName);
                }
            }
            else
            {
                this.Save(filenameandpath);
            }
        }

        /// <summary>
        /// Fills the Title and Schedule elements of the PrintSchedule.xaml resource document and
        /// prints it through a page viewer, which shows the print dialog.
        /// </summary>
        public void Print()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            App.mainWindow.SetStatusBarText("Printing schedule...");
            Uri resourceLocator = new Uri("Documents/PrintSchedule.xaml", UriKind.Relative);
            System.Windows.Resources.StreamResourceInfo s = Application.GetResourceStream(resourceLocator);
            System.Windows.Markup.XamlReader xamlReader = new XamlReader();
            FlowDocument fd = (FlowDocument)xamlReader.LoadAsync(s.Stream);
            TextBlock title = (TextBlock)fd.FindName("Title");
            title.Text = System.IO.Path.GetFileNameWithoutExtension(filenameandpath);

            Paragraph text = (Paragraph)fd.FindName("Schedule");
            
            foreach (TreeViewItem sections in treeViewSchedule.Items)
            {
                TextBlock sectiontitle = new TextBlock();
                sectiontitle.TextDecorations = TextDecorations.Underline;
                sectiontitle.Text = sections.Header.ToString();
                text.Inlines.Add(sectiontitle);
                // Layout: each section name is underlined on its own line, each item title follows
                // on a line of its own, and two extra breaks separate the sections.
                text.Inlines.Add(new LineBreak());
                foreach (TreeViewItem item in sections.Items)
                {
                    TextBlock tb = new TextBlock();
                    tb.Text = ((ScheduleItemBase)item.Tag).Title;
                    text.Inlines.Add(tb);
                    text.Inlines.Add(new LineBreak());
                }
                text.Inlines.Add(new LineBreak());
                text.Inlines.Add(new LineBreak());
            }

            FlowDocumentPageViewer fdpv = new FlowDocumentPageViewer();
            fdpv.Document = fd;
            // The wait cursor is cleared before the print dialog appears so the user can work with
            // the dialog.
            Mouse.OverrideCursor = null;
            fdpv.Print();
            App.mainWindow.SetStatusBarText("");
        }

        // Dump the buffer into an XML file
        public void SaveAs()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = GlobalVars.global_SchedulePath;
            sfd.Filter = "Service Schedule(*.bswms)|*.bswms|Service Schedule Template(*.bswmt)|*.bswmt";
            // The default extension follows the current file, e.g. ".bswms" gives "*.bswms"; an
            // unsaved schedule gets only "*".
            sfd.DefaultExt = "*" + System.IO.Path.GetExtension(filenameandpath);

            bool? result = sfd.ShowDialog();
            // Cancelling returns false, and nothing is saved.
            if ((bool)result)
            {
                this.Save(sfd.FileName);
            }
        }

        public void Save(string fullpath)
        {
            bool ok = true;
            // The path is taken before the template question, so it holds the new path even when
            // that question is answered No.
            filenameandpath = fullpath;
            // Are we over-writing a template file?
            if (System.IO.Path.GetExtension(fullpath).ToLower() == ".bswmt" && IsDirty)
            {
                if (MessageBox.Show("Are you sure you want to update the template file " +
                            fullpath, "Over-write template?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                {
                    ok = false;
                }
            }
            if (ok)
            {
                XmlDocument doc = new XmlDocument();
                // Parsing the ToString output before writing makes a malformed item fail here,
                // before the file is written.
                doc.LoadXml(ToString());
                doc.Save(fullpath);
                doc = null;
                this.SetTitleBar();
                isdirty = false;
            }

        }

        /// <summary>
        /// e.g. a path ending "Easter.bswms" gives the application name followed by " [Easter]"; an
        /// unsaved schedule shows empty brackets.
        /// </summary>
        public void SetTitleBar()
        {
            App.mainWindow.Title = GlobalVars.global_AppName + " [" + System.IO.Path.GetFileNameWithoutExtension(filenameandpath) + "]";
        }

        public void Open()
        {
            OpenFileDialog op = new OpenFileDialog();
            op.InitialDirectory = GlobalVars.global_SchedulePath;
            op.Filter = "Service Schedule(*.bswms)|*.bswms|Service Schedule Template(*.bswmt)|*.bswmt";
            bool? result = op.ShowDialog();
            if ((bool)result)
            {
                // LoadSchedule asks about unsaved changes itself, so Open does not need to.
                LoadSchedule(op.FileName);
            }
        }

        public void New()
        {
            // An empty path makes LoadSchedule load Templates\Default.bswmt, and filenameandpath
            // ends up pointing at that template. A later Save() therefore targets the template and
            // is met by the overwrite question when there are changes.
            LoadSchedule("");
        }

        /// <summary>
        /// Returns Cancel only when the user cancels. No, Yes and a clean schedule all return None.
        /// After Yes, Save() may itself be cancelled at its file dialog, and the caller still goes
        /// ahead.
        /// </summary>
        public MessageBoxResult CheckIsDirty()
        {
            if (isdirty)
            {
                MessageBoxResult mbr = MessageBox.Show(
                    "Do you want to save changes to '" + System.IO.Path.GetFileNameWithoutExtension(filenameandpath) + "' ?",
                    GlobalVars.global_AppName,
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question,
                    MessageBoxResult.No);
                switch (mbr)
                {
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Yes:
                        Save();
                        break;
                    case MessageBoxResult.Cancel:
                        return MessageBoxResult.Cancel;
                    case MessageBoxResult.None:
                        break;
                    case MessageBoxResult.OK:
                        break;
                }
            }
            return MessageBoxResult.None;
        }

        public void LoadSchedule(string FullPath)
        {
            // The dirty check runs before anything is changed, so cancelling keeps the current
            // schedule and path intact.
            if (CheckIsDirty() == MessageBoxResult.Cancel)
            {
                return;
            }
            if (FullPath.Length == 0)
            {
                // New with no location - load the template version
                FullPath = AppDomain.CurrentDomain.BaseDirectory + "Templates\\Default.bswmt";
            }
            Mouse.OverrideCursor = Cursors.Wait;
            App.mainWindow.SetStatusBarText("Loading " + FullPath + ", please wait...");

            XmlDocument doc = new XmlDocument();
            // With no resolver, the parser fetches no external DTDs or entities that the file
            // refers to.
            doc.XmlResolver = null;
            try
            {
                doc.Load(FullPath);
            }
            catch (Exception ex)
            {
                // The open schedule and its file name stay as they were.
                Mouse.OverrideCursor = null;
                App.mainWindow.SetStatusBarText("");
                MessageBox.Show("This is not a valid WorshipManager file.\r\n\r\n" + ex.Message,
                    GlobalVars.global_AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // BeginInit and EndInit bracket the rebuild so the tree is updated as one batch.
            treeViewSchedule.BeginInit();
            treeViewSchedule.Items.Clear();
            // The shown node belonged to the old tree, so the next item is found in the new one.
            nowdisplaying = null;
            XmlNodeList sections = doc.SelectNodes("/service/section");
            foreach (XmlNode section in sections)
            {
                // Each new section is selected at once so that the following AddScheduleItem calls
                // land in it. AddSection inserts after the selected section, so sections keep
                // their file order.
                TreeViewItem t = AddSection(section.Attributes["name"].Value);
                t.IsSelected = true;

                XmlNodeList scheduleItems = section.SelectNodes("item");
                foreach (XmlNode scheduleItem in scheduleItems)
                {
                    // An item whose type matches none of these cases is skipped without any
                    // message.
                    switch (scheduleItem.Attributes["type"].Value)
                    {
                        case GlobalVars.const_SongType:
                            // Songs and liturgies are rebuilt from their id alone; the rest of
                            // their data comes from the item classes.
                            Song s = new Song(Int32.Parse(scheduleItem.Attributes["id"].Value));
                            AddScheduleItem(s, false, t.Items.Count);
                            break;
                        case GlobalVars.const_LiturgyType:
                            Liturgy l = new Liturgy(Int32.Parse(scheduleItem.Attributes["id"].Value));
                            AddScheduleItem(l, false, t.Items.Count);
                            break;
                        case GlobalVars.const_BibleType:
                            XmlDocument bd = new XmlDocument();
                            // Bible and background items are restored from their own element,
                            // which is re-parsed as a standalone document for their Load method.
                            bd.LoadXml(scheduleItem.OuterXml);
                            Bible b = new Bible();
                            b.Load(bd);
                            AddScheduleItem(b, false, t.Items.Count);
                            bd = null;
                            break;
                        case GlobalVars.const_BackgroundType:
                            XmlDocument bkd = new XmlDocument();
                            bkd.LoadXml(scheduleItem.OuterXml);
                            Background bk = new Background();
                            bk.Load(bkd);
                            AddScheduleItem(bk, false, t.Items.Count);
                            bkd = null;
                            break;
                    }
                    
                }
            }
            // Select first item on schedule
            if (treeViewSchedule.Items.Count > 0)
            {
                ((TreeViewItem)(treeViewSchedule.Items[0])).IsSelected = true;
            }
            // The first section is selected at this point, so GetNextItem picks the first item of
            // that section, or of the first later section that has items. The selection event then
            // shows that item.
            GetNextItem();

            treeViewSchedule.EndInit();
            isdirty = false;
            // The path is stored only after a successful load, so a failed load keeps the old
            // name.
            filenameandpath = FullPath;
            App.mainWindow.RecentFileList.InsertFile(filenameandpath);
            SetTitleBar();
            App.mainWindow.SetStatusBarText("");
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Moves to the item after nowdisplaying, crossing into the next section that has items
        /// when needed. Example: with sections A (2 items), B (empty) and C (1 item), and A's
        /// second item showing, i becomes 2, which is not less than 2, so B is skipped and C's
        /// first item is selected. At the last item of the last section nothing changes.
        /// </summary>
        public void GetNextItem()
        {
            if (treeViewSchedule.Items.Count > 0)
            {
                TreeViewItem s;
                int i;
                if (nowdisplaying != null)
                {
                    // nowdisplaying is always an item, so its parent is its section.
                    s = (TreeViewItem)nowdisplaying.Parent;
                    i = s.Items.IndexOf(nowdisplaying);
                    i = i + 1;
                }
                else
                {
                    s = (TreeViewItem)treeViewSchedule.SelectedItem;
                    // With nothing shown yet, the search starts at the first child of the selected
                    // node.
                    i = 0;
                }
                if (i < s.Items.Count)
                {
                    TreeViewItem i2 = (TreeViewItem)s.Items.GetItemAt(i);
                    i2.IsSelected = true;
                    nowdisplaying = i2;
                    return;
                }
                // next item will be in next section!
                for (int ii = treeViewSchedule.Items.IndexOf(s) + 1; ii < treeViewSchedule.Items.Count; ii++)
                {
                    TreeViewItem s2 = (TreeViewItem)treeViewSchedule.Items[ii];
                    if (s2.HasItems)
                    {
                        TreeViewItem i3 = (TreeViewItem)s2.Items[0];
                        i3.IsSelected = true;
                        nowdisplaying = i3;
                        return;
                    }
                }
            }
        }


        private void deleteToolStripButton_Click(object sender, EventArgs e)
        {
            Delete();
            isdirty = true;
        }

        /// <summary>
        /// Both menu entries start disabled and are turned on again for the selection; Rename
        /// applies only to sections.
        /// </summary>
        private void SetToolBarButtons()
        {
            TreeViewItem i = (TreeViewItem)treeViewSchedule.SelectedItem;
            menuRename.IsEnabled = false;
            menuDelete.IsEnabled = false;
            if (i != null)
            {
                buttonDelete.IsEnabled = true;
                menuDelete.IsEnabled = true;
                if (IsTopLevel(i))
                {
                    menuRename.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// An empty name becomes "New section". The section goes after the selected node, or at the
        /// end when nothing is selected. When an item is selected, its top-level IndexOf is -1, so
        /// the section goes first.
        /// </summary>
        private TreeViewItem AddSection(string SectionName)
        {
            TreeViewItem tn = new TreeViewItem();
            if (SectionName.Length == 0)
            {
                tn.Header = "New section";
            }
            else
            {
                tn.Header = SectionName;
            }
            tn.IsExpanded = true;
            // The "Section" item type lets the XAML tell sections from items, which get their
            // class name instead.
            TreeViewItemProps.SetItemType(tn, "Section");
            TreeViewItem s = (TreeViewItem)treeViewSchedule.SelectedItem;
            int index=0;
            if (treeViewSchedule.Items.Count > 0)
            {
                index = treeViewSchedule.Items.Count;
            }
            if (s != null)
            {
                index = treeViewSchedule.Items.IndexOf(s) + 1;
            }
            treeViewSchedule.Items.Insert(index, tn);
            return tn;
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            treeViewSchedule.Items.Remove(treeViewSchedule.SelectedItem);
            isdirty = true;
        }

        /// <summary>
        /// Raised with the selected item's Tag as sender, never for sections.
        /// </summary>
        public event EventHandler OnScheduleItemAfterSelect;

        private void treeViewSchedule_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                Delete();
            }
        }

        /// <summary>
        /// A section swaps places with the previous one. An item moves up inside its section, or
        /// from the top of its section to the end of the previous section; the first item of the
        /// first section stays put.
        /// </summary>
        private void buttonMoveUp_Click(object sender, RoutedEventArgs e)
        {
            if (treeViewSchedule.SelectedItem != null)
            {
                TreeViewItem s = (TreeViewItem)treeViewSchedule.SelectedItem;
                // Section or item
                int i = -1;
                if (IsTopLevel(s))
                {
                    // Section (Move)
                    i = treeViewSchedule.Items.IndexOf(s);
                    int z = i - 1;
                    if (z >= 0)
                    {
                        // A WPF element can have only one logical parent, so the node is removed
                        // before it is inserted again. The index i-1 is still correct after the
                        // removal.
                        treeViewSchedule.Items.Remove(s);
                        treeViewSchedule.Items.Insert(z, s);
                        s.IsSelected = true;
                    }
                }
                else
                {
                    // Item
                    TreeViewItem parent = (TreeViewItem)s.Parent;
                    i = parent.Items.IndexOf(s); 
                    int z = i - 1;
                    if(z>=0)
                    {
                        // Normal move
                        parent.Items.Remove(s);
                        parent.Items.Insert(z, s);
                        s.IsSelected = true;
                    }
                    else
                    {
                        // Move to end of section higher up
                        int c = (treeViewSchedule.Items.IndexOf(parent)) -1;
                        if (c >= 0)
                        {
                            // Moving into another section re-parents the node, so a later
                            // nowdisplaying.Parent resolves to the new section.
                            TreeViewItem tvc = (TreeViewItem)treeViewSchedule.Items[c];
                            parent.Items.Remove(s);
                            tvc.Items.Insert(tvc.Items.Count, s);
                            s.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This mirrors the move up: a section swaps with the next one, and a last item moves to
        /// the start of the next section.
        /// </summary>
        private void buttonMoveDown_Click(object sender, RoutedEventArgs e)
        {
            if (treeViewSchedule.SelectedItem != null)
            {
                TreeViewItem s = (TreeViewItem)treeViewSchedule.SelectedItem;
                // Section or item
                int i = -1;
                if (IsTopLevel(s))
                {
                    // Section (Move)
                    i = treeViewSchedule.Items.IndexOf(s);
                    int z = i + 1;
                    if (z < treeViewSchedule.Items.Count)
                    {
                        treeViewSchedule.Items.Remove(s);
                        treeViewSchedule.Items.Insert(z, s);
                        s.IsSelected = true;
                    }
                }
                else
                {
                    // Item
                    TreeViewItem parent = (TreeViewItem)s.Parent;
                    i = parent.Items.IndexOf(s);
                    int z = i + 1;
                    if (z < parent.Items.Count)
                    {
                        // Normal move
                        parent.Items.Remove(s);
                        parent.Items.Insert(z, s);
                        s.IsSelected = true;
                    }
                    else
                    {
                        // Move to start of section lower down
                        int c = (treeViewSchedule.Items.IndexOf(parent)) + 1;
                        if (c < treeViewSchedule.Items.Count)
                        {
                            TreeViewItem tvc = (TreeViewItem)treeViewSchedule.Items[c];
                            parent.Items.Remove(s);
                            tvc.Items.Insert(0, s);
                            s.IsSelected = true;
                        }
                    }
                }
            }
        }

        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            Delete();
        }

        private void buttonAddSection_Click(object sender, RoutedEventArgs e)
        {
            AddSection("");
        }

        /// <summary>
        /// Choosing an item makes it the one GetNextItem advances from, passes it on through the
        /// event, and shows its ForeColor in the colour box. Choosing a section only refreshes the
        /// buttons.
        /// </summary>
        private void treeViewSchedule_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem i = (TreeViewItem)treeViewSchedule.SelectedItem;
            SetToolBarButtons();
            if (i != null)
            {
                if (i.Tag != null)
                {
                    nowdisplaying = i;
                    if (this.OnScheduleItemAfterSelect != null)
                    {
                        this.OnScheduleItemAfterSelect(i.Tag, EventArgs.Empty);
                    }
                    currentForeColor.Text = ((ScheduleItemBase)i.Tag).ForeColor.ToString();
                }
            }
        }

        private void treeViewSchedule_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem selected = (TreeViewItem)treeViewSchedule.SelectedItem;
            // Sections are ignored; only items are opened in the main window.
            if (selected != null && !IsTopLevel(selected))
            {
                App.mainWindow.ShowItem(this, null);
            }
        }

        /// <summary>
        /// Selecting the node under the pointer lets the context menu act on the node that was
        /// right-clicked. Marking the event handled stops it from travelling any further.
        /// </summary>
        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((TreeViewItem)e.Source).IsSelected = true;
            e.Handled = true;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (treeViewSchedule.SelectedItem != null)
            {
                TreeViewItem s = (TreeViewItem)treeViewSchedule.SelectedItem;
                MenuItem mi = (MenuItem)sender;
                // Commands are matched by menu header text, so renaming a header in the XAML
                // silently disables its case here.
                switch (mi.Header.ToString())
                {
                    case "Rename":
                        NameWindow nw = new NameWindow(s.Header.ToString());
                        nw.Owner = App.mainWindow;
                        Point p = Mouse.GetPosition(App.mainWindow);
                        // The pointer position is relative to the main window, so adding the
                        // window's Left and Top opens the dialog near the pointer.
                        nw.Left = p.X + App.mainWindow.Left;
                        nw.Top = p.Y + App.mainWindow.Top;
                        bool? r = nw.ShowDialog();
                        if ((bool)r)
                        {
                            s.Header = nw.NameText;
                        }
                        // The schedule is marked dirty even when the rename dialog is cancelled.
                        IsDirty = true;
                        break;
                    case "Delete":
                        Delete();
                        IsDirty = true;
                        break;
                    case "Edit":
                        switch (s.Tag.GetType().ToString())
                        {
                            case GlobalVars.const_SongType:
                                Mouse.OverrideCursor = Cursors.Wait;
                                Song sng = (Song)s.Tag;
                                // The dialog edits a clone, so cancelling leaves the scheduled
                                // item untouched. On OK, UpdateItem swaps the clone in everywhere
                                // by ID and type.
                                Song sng2 = (Song)sng.Clone();
                                SongWindow sws = new SongWindow(sng2);
                                sws.Owner = App.mainWindow;
                                Mouse.OverrideCursor = null;
                                bool? result = sws.ShowDialog();
                                if ((bool)result && result != null)
                                {
                                    this.UpdateItem(sng2);
                                }
                                break;
                            case GlobalVars.const_LiturgyType:
                                Mouse.OverrideCursor = Cursors.Wait;
                                Liturgy lt = (Liturgy)s.Tag;
                                Liturgy lt2 = (Liturgy)lt.Clone();
                                LiturgyWindow lts = new LiturgyWindow(lt2);
                                lts.Owner = App.mainWindow;
                                Mouse.OverrideCursor = null;
                                bool? result2 = lts.ShowDialog();
                                if ((bool)result2 && result2 != null)
                                {
                                    this.UpdateItem(lt2);
                                }
                                break;
                        }
                        break;
                }
            }
        }

        private void treeViewSchedule_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Delete stays available for any node. Rename is only for sections, and Edit only for
            // songs and liturgies, the two types MenuItem_Click can edit.
            menuDelete.IsEnabled = true;
            menuRename.IsEnabled = false;
            menuEdit.IsEnabled = false;
            if (treeViewSchedule.SelectedItem != null)
            {
                TreeViewItem selected = (TreeViewItem)treeViewSchedule.SelectedItem;
                if (IsTopLevel(selected))
                {
                    menuRename.IsEnabled = true;
                }
                else
                {
                    switch (selected.Tag.GetType().ToString())
                    {
                        case GlobalVars.const_SongType:
                            menuEdit.IsEnabled = true;
                            break;
                        case GlobalVars.const_LiturgyType:
                            menuEdit.IsEnabled = true;
                            break;
                    }
                }
            }
        }

        private void buttonPrint_Click(object sender, RoutedEventArgs e)
        {
            Print();
        }

        /// <summary>
        /// The colour goes to the item on the display control, not to the tree selection, and the
        /// page viewer's document is then rendered again.
        /// </summary>
        private void currentForeColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ScheduleItemBase s = App.mainWindow.SetupDisplayControl.DisplayControl.CurrentItem;
            if (s != null)
            {
                App.mainWindow.SetupDisplayControl.DisplayControl.CurrentItem.ForeColor = ((WMColor)currentForeColor.SelectedItem).Color;
                App.mainWindow.SetupDisplayControl.DisplayControl.RefreshItem((FlowDocument)App.mainWindow.SetupDisplayControl.DisplayControl.pageViewer.Document);
            }
        }

        private void currentBackground_Click(object sender, RoutedEventArgs e)
        {
            ScheduleItemBase s = App.mainWindow.SetupDisplayControl.DisplayControl.CurrentItem;
            if (s != null)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The dialog works on a separate Background built from the current image and
                // colour; they are copied back only on OK.
                Background b = new Background(App.mainWindow.SetupDisplayControl.DisplayControl.CurrentItem.BackgroundImage, App.mainWindow.SetupDisplayControl.DisplayControl.CurrentItem.BackgroundColor);
                BackgroundWindow bw = new BackgroundWindow(b);
                bw.Owner = App.mainWindow;
                Mouse.OverrideCursor = null;
                bool? result = bw.ShowDialog();
                if ((bool)result)
                {
                    App.mainWindow.SetupDisplayControl.DisplayControl.CurrentItem.BackgroundImage = b.BackgroundImage;
                    App.mainWindow.SetupDisplayControl.DisplayControl.CurrentItem.BackgroundColor = b.BackgroundColor;
                    App.mainWindow.SetupDisplayControl.DisplayControl.RefreshItem((FlowDocument)App.mainWindow.SetupDisplayControl.DisplayControl.pageViewer.Document);
                }
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The colour box starts with the displayed item's ForeColor, but only once the main
            // window exists.
            if (App.mainWindow != null)
            {
                currentForeColor.Text = App.mainWindow.SetupDisplayControl.DisplayControl.CurrentItem.ForeColor.ToString();
            }
        }
    }
}
