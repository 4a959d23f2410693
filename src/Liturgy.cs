/*
 * Represents a liturgy text as a schedule item that is stored in a Jet database through stored
 * queries and can be turned into a printable document. The parameterless constructor fills the
 * display settings from GlobalVars defaults and marks the item unsaved with ID -1, while the ID
 * constructor pulls one row through Load instead. Save inserts when ID is -1 and then reads back
 * the new ID, otherwise it updates by ID, so a newly saved item switches to updating on its next
 * save. Colors travel to and from the database as separate red, green and blue columns, and enums
 * as their names.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Data;
using System.Data.OleDb;
using System.Windows.Resources;
using System.Windows.Input;

namespace TelriTra.WorshipManager
{
    public class Liturgy : ScheduleItemBase
    {
        /// <summary>
        /// Built once per instance when the object is constructed, so a later change to
        /// GlobalVars.global_LiturgyDB only affects Liturgy objects created afterwards. Each method
        /// opens and disposes its own connection from this string.
        /// </summary>
        private string conn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + GlobalVars.global_LiturgyDB + ";Persist Security Info=False";

        public Liturgy()
            : base()
        {
            // ID -1 marks an item that has never been saved; Save checks for it to choose between
            // insert and update.
            this.ID = -1;
            this.Title = "";
            this.AlternativeTitle = "";
            this.DisplayText = "";
            this.WrittenBy = "";
            this.Copyright = "";
            this.BackgroundImage = GlobalVars.global_LiturgyBackground;
            this.BackgroundColor = GlobalVars.global_LiturgyBackgroundColor;
            this.Footer = "";
            this.TextStyle = GlobalVars.global_LiturgyTextStyle;
            this.TextAlign = GlobalVars.global_LiturgyTextAlign;
            this.VerticalTextAlign = GlobalVars.global_LiturgyVerticalTextAlign;
            this.ForeColor = GlobalVars.global_LiturgyForeColor;
            this.FontFamily = GlobalVars.global_LiturgyFontFamily;
            this.FontSize = GlobalVars.global_LiturgyFontSize;
            this.MarginLeft = GlobalVars.global_LiturgyMonitorMarginLeft;
            this.MarginRight = GlobalVars.global_LiturgyMonitorMarginRight;
            this.MarginTop = GlobalVars.global_LiturgyMonitorMarginTop;
            this.MarginBottom = GlobalVars.global_LiturgyMonitorMarginBottom;
            this.OutlineColor = GlobalVars.global_LiturgyOutlineColor;
            this.ShadowColor = GlobalVars.global_LiturgyShadowColor;
        }

        /// <summary>
        /// Every display setting here comes from the database row, and the GlobalVars defaults of
        /// the parameterless constructor are not applied. If Load fails with an exception, the
        /// fields keep whatever values they had before it ran.
        /// </summary>
        public Liturgy(int ID)
        {
            Load(ID);
        }

        public override void Load(int ID)
        {
            // The query takes the ID as its only parameter, and the columns are read by position,
            // so the query's column order must match the indexes 0 to 27 used below.
            String sql = "qryGetScheduleItem";
            using (OleDbConnection conn = new OleDbConnection(this.conn))
            {
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@intID", ID);
                try
                {
                    conn.Open();
                    OleDbDataReader rdr = cmd.ExecuteReader();
                    if (rdr.HasRows)
                    {
                        // If more than one row comes back, each one overwrites the fields and the
                        // last one read wins.
                        while (rdr.Read())
                        {
                            this.ID = rdr.GetInt32(0);
                            this.Title = rdr.GetString(1);
                            // Optional columns use GetValue(...).ToString() because a database
                            // null arrives as DBNull, whose ToString is an empty string; GetString
                            // on a null column throws, so Title and DisplayText must never be
                            // null.
                            this.AlternativeTitle = rdr.GetValue(2).ToString();
                            this.DisplayText = rdr.GetString(3);
                            this.WrittenBy = rdr.GetValue(4).ToString();
                            this.Copyright = rdr.GetValue(5).ToString();
                            this.BackgroundImage = rdr.GetValue(6).ToString();
                            this.Footer = this.Title;
                            if (this.WrittenBy.Length > 0)
                                this.Footer += "\r\nWritten by: " + this.WrittenBy;
                            if (this.Copyright.Length > 0)
                                this.Footer += "\r\nCopyright: " + this.Copyright;
                            // A stored path with a leading backslash is taken as relative to the
                            // global image folder, which is the form Save writes. For example,
                            // with global_ImagePath "C:\Images" a stored "\dawn.jpg" becomes
                            // "C:\Images\dawn.jpg"; other values are used unchanged.
                            if (this.BackgroundImage.Length > 0 && this.BackgroundImage.StartsWith("\\"))
                                this.BackgroundImage = GlobalVars.global_ImagePath + this.BackgroundImage;
                            // Each channel is parsed from text, so a null column or a value
                            // outside 0 to 255 throws; the general catch below reports it, and the
                            // later fields keep their previous values.
                            this.BackgroundColor = Color.FromRgb(byte.Parse(rdr.GetValue(7).ToString()), byte.Parse(rdr.GetValue(8).ToString()), byte.Parse(rdr.GetValue(9).ToString()));
                            // Enum names are parsed case-sensitively and must match the names Save
                            // writes with ToString; an unknown name throws.
                            this.TextStyle = (TextStyleEnum)Enum.Parse(typeof(TextStyleEnum), rdr.GetString(10));
                            this.TextAlign = (TextAlignment)Enum.Parse(typeof(TextAlignment), rdr.GetString(11));
                            this.VerticalTextAlign = (AlignmentY)Enum.Parse(typeof(AlignmentY), rdr.GetString(12));
                            this.ForeColor = Color.FromRgb(byte.Parse(rdr.GetValue(13).ToString()), byte.Parse(rdr.GetValue(14).ToString()), byte.Parse(rdr.GetValue(15).ToString()));
                            this.FontFamily = new FontFamily(rdr.GetString(16));
                            this.FontSize = rdr.GetInt16(17);
                            this.MarginLeft = rdr.GetInt32(18);
                            this.MarginRight = rdr.GetInt32(19);
                            this.MarginTop = rdr.GetInt32(20);
                            this.MarginBottom = rdr.GetInt32(21);
                            this.OutlineColor = Color.FromRgb(byte.Parse(rdr.GetValue(22).ToString()), byte.Parse(rdr.GetValue(23).ToString()), byte.Parse(rdr.GetValue(24).ToString()));
                            this.ShadowColor = Color.FromRgb(byte.Parse(rdr.GetValue(25).ToString()), byte.Parse(rdr.GetValue(26).ToString()), byte.Parse(rdr.GetValue(27).ToString()));
                        }
                    }
                    else
                    {
                        // When no row matches, the item falls back to the GlobalVars defaults with
                        // ID -1 and a placeholder title, so saving it afterwards would insert a
                        // new row rather than update.
                        this.ID = -1;
                        this.Title = "Liturgy not found";
                        this.AlternativeTitle = "";
                        this.DisplayText = "";
                        this.WrittenBy = "";
                        this.Copyright = "";
                        this.BackgroundImage = GlobalVars.global_LiturgyBackground;
                        this.Footer = "";
                        this.TextStyle = GlobalVars.global_LiturgyTextStyle;
                        this.TextAlign = GlobalVars.global_LiturgyTextAlign;
                        this.VerticalTextAlign = GlobalVars.global_LiturgyVerticalTextAlign;
                        this.ForeColor = GlobalVars.global_LiturgyForeColor;
                        this.FontFamily = GlobalVars.global_LiturgyFontFamily;
                        this.FontSize = GlobalVars.global_LiturgyFontSize;
                        this.MarginLeft = GlobalVars.global_LiturgyMonitorMarginLeft;
                        this.MarginRight = GlobalVars.global_LiturgyMonitorMarginRight;
                        this.MarginTop = GlobalVars.global_LiturgyMonitorMarginTop;
                        this.MarginBottom = GlobalVars.global_LiturgyMonitorMarginBottom;
                        this.OutlineColor = GlobalVars.global_LiturgyOutlineColor;
                        this.ShadowColor = GlobalVars.global_LiturgyShadowColor;
                    }
                    rdr.Close();
                }
                catch (OleDbException ex)
                {
                    // Errors are only shown to the user; Load returns normally and the object
                    // keeps whichever fields were set before the failure.
                    MessageBox.Show(ex.Errors[0].Message, "Error loading", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error loading ", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Returns true when the row was written. The only check is a non-empty title; each problem
        /// is appended as its own line to error so that all of them appear in one message.
        /// </summary>
        public override bool Save()
        {
            String error = "";
            if (this.Title.Length == 0)
                error += " - enter a title\r\n";
            if (error.Length > 0)
            {
                MessageBox.Show("Please correct the following:\r\n" + error, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            if (this.ID == -1)
            {
                String sql = "qappScheduleItem";

                using (OleDbConnection conn = new OleDbConnection(this.conn))
                {
                    // New items store the background path with the global image path stripped, as
                    // updates do, so Load finds the picture again.
                    String sBGimage = this.BackgroundImage;
                    if (sBGimage.Length > 0)
                        if (sBGimage.Replace(GlobalVars.global_ImagePath, "") != sBGimage)
                            sBGimage = sBGimage.Replace(GlobalVars.global_ImagePath, "");
                    OleDbCommand cmd = new OleDbCommand(sql, conn);
                    cmd.CommandType = CommandType.StoredProcedure;
                    // OLE DB matches these parameters by position, not by name, so the order in
                    // which they are added must follow the parameter order of qappScheduleItem.
                    cmd.Parameters.AddWithValue("@sTitle", this.Title);
                    cmd.Parameters.AddWithValue("@sAltTitle", this.AlternativeTitle);
                    cmd.Parameters.AddWithValue("@sLyrics", this.DisplayText);
                    cmd.Parameters.AddWithValue("@sWrittenBy", this.WrittenBy);
                    cmd.Parameters.AddWithValue("@sCopyright", this.Copyright);
                    cmd.Parameters.AddWithValue("@sBackgroundImage", sBGimage);
                    cmd.Parameters.AddWithValue("@sTextStyle", this.TextStyle.ToString());
                    cmd.Parameters.AddWithValue("@sTextAlign", this.TextAlign.ToString());
                    cmd.Parameters.AddWithValue("@sVerticalTextAlign", this.VerticalTextAlign.ToString());
                    cmd.Parameters.AddWithValue("@iForeColorR", this.ForeColor.R);
                    cmd.Parameters.AddWithValue("@iForeColorG", this.ForeColor.G);
                    cmd.Parameters.AddWithValue("@iForeColorB", this.ForeColor.B);
                    cmd.Parameters.AddWithValue("@sFontFamily", this.FontFamily.Source);
                    cmd.Parameters.AddWithValue("@iFontSize", this.FontSize.ToString());
                    cmd.Parameters.AddWithValue("@iMarginLeft", this.MarginLeft);
                    cmd.Parameters.AddWithValue("@iMarginRight", this.MarginRight);
                    cmd.Parameters.AddWithValue("@iMarginTop", this.MarginTop);
                    cmd.Parameters.AddWithValue("@iMarginBottom", this.MarginBottom);
                    cmd.Parameters.AddWithValue("@iBackgroundColorR", this.BackgroundColor.R);
                    cmd.Parameters.AddWithValue("@iBackgroundColorG", this.BackgroundColor.G);
                    cmd.Parameters.AddWithValue("@iBackgroundColorB", this.BackgroundColor.B);
                    cmd.Parameters.AddWithValue("@iOutlineColorR", this.OutlineColor.R);
                    cmd.Parameters.AddWithValue("@iOutlineColorG", this.OutlineColor.G);
                    cmd.Parameters.AddWithValue("@iOutlineColorB", this.OutlineColor.B);
                    cmd.Parameters.AddWithValue("@iShadowColorR", this.ShadowColor.R);
                    cmd.Parameters.AddWithValue("@iShadowColorG", this.ShadowColor.G);
                    cmd.Parameters.AddWithValue("@iShadowColorB", this.ShadowColor.B);
                    // The type name tags the row so the collection query in LiturgyCollection can
                    // pick out liturgy items among other schedule items.
                    cmd.Parameters.AddWithValue("@sType", GlobalVars.const_LiturgyType);

                    try
                    {
                        // The insert and the follow-up qryLastScheduleItem run on the same open
                        // connection; the first column read back becomes this item's ID, which
                        // sends later saves down the update path.
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        OleDbCommand cmd2 = new OleDbCommand("qryLastScheduleItem", conn);
                        cmd2.CommandType = CommandType.StoredProcedure;
                        OleDbDataReader rdr2 = cmd2.ExecuteReader();
                        if (rdr2.HasRows)
                        {
                            while (rdr2.Read())
                            {
                                // Each returned row overwrites ID, so the last row read wins; if
                                // no row comes back, ID stays -1 and Save still returns true.
                                this.ID = rdr2.GetInt32(0);
                            }
                        }
                    }
                    catch (OleDbException ex)
                    {
                        // Jet reports a duplicate title (a unique index violation) as error 3022;
                        // any other database error is shown as is.
                        if (ex.Errors[0].SQLState == "3022")
                            MessageBox.Show("This title is already used. Please modify the title and try again", "Duplicate title", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                            MessageBox.Show(ex.Errors[0].Message, "Error saving", MessageBoxButton.OK, MessageBoxImage.Error);
                        // On failure ID is left unchanged, so the next Save attempt takes the same
                        // path again.
                        return false;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Error saving", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                    return true;
                }
            }
            else
            {
                String sql = "qupdScheduleItem";

                using (OleDbConnection conn = new OleDbConnection(this.conn))
                {
                    // A null background becomes an empty string so that Replace does not throw;
                    // Replace removes every occurrence of the global image path, not just a
                    // leading one.
                    String sBGimage = this.BackgroundImage ?? "";
                    if (sBGimage.Replace(GlobalVars.global_ImagePath, "") != sBGimage)
                        sBGimage = sBGimage.Replace(GlobalVars.global_ImagePath, "");
                    OleDbCommand cmd = new OleDbCommand(sql, conn);
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Here the ID is added first, so it must be the first parameter of
                    // qupdScheduleItem, followed by the same fields in the same order as the
                    // insert.
                    cmd.Parameters.AddWithValue("@intID", this.ID);
                    cmd.Parameters.AddWithValue("@sTitle", this.Title);
                    cmd.Parameters.AddWithValue("@sAltTitle", this.AlternativeTitle);
                    cmd.Parameters.AddWithValue("@sLyrics", this.DisplayText);
                    cmd.Parameters.AddWithValue("@sWrittenBy", this.WrittenBy);
                    cmd.Parameters.AddWithValue("@sCopyright", this.Copyright);
                    cmd.Parameters.AddWithValue("@sBackgroundImage", sBGimage);
                    cmd.Parameters.AddWithValue("@sTextStyle", this.TextStyle.ToString());
                    cmd.Parameters.AddWithValue("@sTextAlign", this.TextAlign.ToString());
                    cmd.Parameters.AddWithValue("@sVerticalTextAlign", this.VerticalTextAlign.ToString());
                    cmd.Parameters.AddWithValue("@iForeColorR", this.ForeColor.R);
                    cmd.Parameters.AddWithValue("@iForeColorG", this.ForeColor.G);
                    cmd.Parameters.AddWithValue("@iForeColorB", this.ForeColor.B);
                    cmd.Parameters.AddWithValue("@sFontFamily", this.FontFamily.Source);
                    cmd.Parameters.AddWithValue("@iFontSize", this.FontSize);
                    cmd.Parameters.AddWithValue("@iMarginLeft", this.MarginLeft);
                    cmd.Parameters.AddWithValue("@iMarginRight", this.MarginRight);
                    cmd.Parameters.AddWithValue("@iMarginTop", this.MarginTop);
                    cmd.Parameters.AddWithValue("@iMarginBottom", this.MarginBottom);
                    cmd.Parameters.AddWithValue("@iBackgroundColorR", this.BackgroundColor.R);
                    cmd.Parameters.AddWithValue("@iBackgroundColorG", this.BackgroundColor.G);
                    cmd.Parameters.AddWithValue("@iBackgroundColorB", this.BackgroundColor.B);
                    cmd.Parameters.AddWithValue("@iOutlineColorR", this.OutlineColor.R);
                    cmd.Parameters.AddWithValue("@iOutlineColorG", this.OutlineColor.G);
                    cmd.Parameters.AddWithValue("@iOutlineColorB", this.OutlineColor.B);
                    cmd.Parameters.AddWithValue("@iShadowColorR", this.ShadowColor.R);
                    cmd.Parameters.AddWithValue("@iShadowColorG", this.ShadowColor.G);
                    cmd.Parameters.AddWithValue("@iShadowColorB", this.ShadowColor.B);
                    try
                    {
                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                    catch (OleDbException ex)
                    {
                        // Handled as on the insert path: the duplicate-title case gets its own
                        // message, and every database error returns false.
                        if (ex.Errors[0].SQLState == "3022")
                            MessageBox.Show("This title is already used. Please modify the title and try again", "Duplicate title", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                            MessageBox.Show(ex.Errors[0].Message, "Error saving", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Error saving", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// Removes the row by ID and then runs the base class's Delete. Nothing is caught here, so
        /// a connection or query failure propagates to the caller and base.Delete is not reached.
        /// </summary>
        public override bool Delete()
        {
            String sql = "qdelScheduleItem";

            using (OleDbConnection conn = new OleDbConnection(this.conn))
            {
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@intID", this.ID);

                conn.Open();
                cmd.ExecuteNonQuery();
                base.Delete();
                return true;
            }
        }

        /// <summary>
        /// Serialises the item as one XML element holding the id, the title and the full type name,
        /// for example &lt;item id='7' title='Creed' type='TelriTra.WorshipManager.Liturgy' /&gt;.
        /// </summary>
        public override string ToString()
        {
            // Title is escaped, so a quote or ampersand in it keeps the markup well-formed.
            return "<item id='" + this.ID + "' title='" + System.Security.SecurityElement.Escape(this.Title) + "' type='" + this.GetType().ToString() + "' />";
        }

        /// <summary>
        /// Builds a print copy from the PrintLiturgy.xaml resource template. The template must
        /// contain elements named Title, Lyrics and Footer, otherwise FindName returns null and the
        /// property sets below throw.
        /// </summary>
        public override FlowDocument ToPrintDocument()
        {
            // Shows a wait cursor while the template is parsed and filled; it is set back to null
            // just before returning.
            Mouse.OverrideCursor = Cursors.Wait;
            FlowDocument fdSource = this.FlowDocument;
            Uri uri = new Uri("Documents/PrintLiturgy.xaml", UriKind.Relative);
            StreamResourceInfo info = Application.GetResourceStream(uri);
            XamlReader xamlReader = new XamlReader();
            // LoadAsync hands back the root FlowDocument, and the named elements of the template
            // are then found through FindName on that root.
            FlowDocument fdDestination = (FlowDocument)xamlReader.LoadAsync(info.Stream);

            TextBlock Title = (TextBlock)fdDestination.FindName("Title");
            Title.Text = this.Title;

            Paragraph pgLyrics = (Paragraph)fdDestination.FindName("Lyrics");
            // Each block of the source document is reduced to plain text, so its formatting is not
            // carried over. The two line breaks after each block leave one blank line between
            // them; for example, two verses print as verse, blank line, verse, blank line.
            foreach (Block block in fdSource.Blocks)
            {
                pgLyrics.Inlines.Add(new TextRange(block.ContentStart, block.ContentEnd).Text);
                pgLyrics.Inlines.Add(new LineBreak());
                pgLyrics.Inlines.Add(new LineBreak());
            }

            TextBlock Footer = (TextBlock)fdDestination.FindName("Footer");
            Footer.Text = this.Footer;

            Mouse.OverrideCursor = null;
            return fdDestination;
        }
    }
}
