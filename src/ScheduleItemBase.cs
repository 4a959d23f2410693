using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;

namespace TelriTra.WorshipManager
{
    /// <summary>
    /// The base of every item a schedule holds: its text, its look on the display, and the
    /// storage members the item types override. A plain instance is a page nothing else fills,
    /// such as the main window's blank page.
    /// </summary>
    public class ScheduleItemBase
    {
        /// <summary>
        /// ID -1 marks an item that is not stored; strings start empty and the look takes the
        /// Songs defaults, so an item that nothing else fills can still be displayed.
        /// </summary>
        public ScheduleItemBase()
        {
            this.ID = -1;
            this.Title = "";
            this.AlternativeTitle = "";
            this.DisplayText = "";
            this.WrittenBy = "";
            this.Copyright = "";
            this.BackgroundImage = GlobalVars.global_SongsBackground;
            this.Footer = "";
            this.BackgroundColor = GlobalVars.global_SongsBackgroundColor;
            this.TextStyle = GlobalVars.global_SongsTextStyle;
            this.TextAlign = GlobalVars.global_SongsTextAlign;
            this.VerticalTextAlign = GlobalVars.global_SongsVerticalTextAlign;
            this.ForeColor = GlobalVars.global_SongsForeColor;
            this.FontFamily = GlobalVars.global_SongsFontFamily;
            this.FontSize = GlobalVars.global_SongsFontSize;
            this.MarginLeft = GlobalVars.global_SongsMonitorMarginLeft;
            this.MarginRight = GlobalVars.global_SongsMonitorMarginRight;
            this.MarginTop = GlobalVars.global_SongsMonitorMarginTop;
            this.MarginBottom = GlobalVars.global_SongsMonitorMarginBottom;
            this.OutlineColor = GlobalVars.global_SongsOutlineColor;
            this.ShadowColor = GlobalVars.global_SongsShadowColor;
        }

        #region Properties
        public int ID { get; set; }
        public string Title { get; set; }
        public string AlternativeTitle { get; set; }
        /// <summary>
        /// The text as the XAML that TextRange.Save writes with DataFormats.Xaml.
        /// </summary>
        public string DisplayText { get; set; }
        public string WrittenBy { get; set; }
        public string Copyright { get; set; }
        public string BackgroundImage { get; set; }
        public string Footer { get; set; }
        public Color BackgroundColor { get; set; }
        public Color ForeColor { get; set; }
        public Color OutlineColor { get; set; }
        public Color ShadowColor { get; set; }
        public TextStyleEnum TextStyle { get; set; }
        public TextAlignment TextAlign { get; set; }
        public AlignmentY VerticalTextAlign { get; set; }
        public FontFamily FontFamily { get; set; }
        public int FontSize { get; set; }
        public int MarginLeft { get; set; }
        public int MarginRight { get; set; }
        public int MarginTop { get; set; }
        public int MarginBottom { get; set; }

        /// <summary>
        /// A new document on every call, read from DisplayText. Each top-level block starts a new
        /// page, as a paragraph break is what separates pages in the editors.
        /// </summary>
        public FlowDocument FlowDocument
        {
            get
            {
                FlowDocument doc = new FlowDocument();
                if (this.DisplayText.Length > 0)
                {
                    TextRange range = new TextRange(doc.ContentStart, doc.ContentEnd);
                    range.Load(new MemoryStream(Encoding.UTF8.GetBytes(this.DisplayText)), DataFormats.Xaml);
                }
                doc.TextAlignment = this.TextAlign;
                foreach (Block block in doc.Blocks)
                {
                    block.TextAlignment = this.TextAlign;
                    block.BreakPageBefore = block != doc.Blocks.FirstBlock;
                }
                return doc;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// A copy for the editors to work on, so a cancelled edit leaves this item untouched.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public virtual void Load(int ID)
        {
        }

        public virtual void Load(XmlDocument data)
        {
        }

        /// <summary>
        /// A plain item has no store of its own, so nothing is saved.
        /// </summary>
        public virtual bool Save()
        {
            return false;
        }

        /// <summary>
        /// Marks the item as no longer stored; the item types call this once their row is gone.
        /// </summary>
        public virtual bool Delete()
        {
            this.ID = -1;
            return true;
        }

        public virtual FlowDocument ToPrintDocument()
        {
            return this.FlowDocument;
        }

        /// <summary>
        /// Prints the print document the way the schedule is printed, with the cursor cleared
        /// first.
        /// </summary>
        public void Print()
        {
            FlowDocumentPageViewer viewer = new FlowDocumentPageViewer();
            viewer.Document = this.ToPrintDocument();
            Mouse.OverrideCursor = null;
            viewer.Print();
        }
        #endregion
    }
}
