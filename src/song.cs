/*
 * Loads, saves and deletes songs, which are stored as schedule items in a Jet database through
 * stored queries, and renders a song as a printable document. A Song starts either from the global
 * song display defaults or from one database row. Save inserts when ID is -1, otherwise updates,
 * and reads back the new ID after an insert. SongCollection lists the IDs of items of the song
 * type and builds each Song with its own Load query. Each database call opens its own connection
 * to the songs database path held in GlobalVars.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.OleDb;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Controls;

namespace TelriTra.WorshipManager
{
	/// <summary>
	/// Holds a song's text, credits and display styling. ID -1 marks a song that is not stored or
	/// was not found, and Save treats it as an insert.
	/// </summary>
	public class Song : ScheduleItemBase
	{
		#region Constructors
		/// <summary>
		/// Starts an unsaved song with empty text and the global song styling, so the first Save
		/// inserts it.
		/// </summary>
		public Song()
		{
			this.ID = -1;
			this.Title = "";
			this.AlternativeTitle = "";
			this.DisplayText = "";
			this.WrittenBy = "";
			this.Copyright = "";
			this.BackgroundImage = GlobalVars.global_SongsBackground;
			this.Footer = "";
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
		/// <summary>
		/// Fills the song from the row with this ID, or from the not-found defaults when no row
		/// matches.
		/// </summary>
		public Song(int ID)
		{
			Load(ID);
		}
		#endregion
		/// <summary>
		/// The field initializer reads the songs database path once, when the object is created, so
		/// a later change to that path does not reach this song.
		/// </summary>
		private string conn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + GlobalVars.global_SongsDB +
												";Persist Security Info=False";

		#region Methods
		/// <summary>
		/// Reads the row by ordinal, so the column order of qryGetScheduleItem must match the
		/// indices below. GetString is used where a column must not be null (title, lyrics, style
		/// names, font), while GetValue(...).ToString() turns a null into an empty string. An
		/// exception is shown in a message box and not rethrown, and fields assigned before the
		/// failure keep their values.
		/// </summary>
		public override void Load(int ID)
		{
			string sql = "qryGetScheduleItem";
			using (OleDbConnection myConnection = new OleDbConnection(this.conn))
			{
				OleDbCommand myCommand = new OleDbCommand(sql, myConnection);
				myCommand.CommandType = System.Data.CommandType.StoredProcedure;
				myCommand.Parameters.AddWithValue("@intID", ID);

				try
				{
					myConnection.Open();
					OleDbDataReader myReader = myCommand.ExecuteReader();
					if (myReader.HasRows)
					{
						// If several rows come back, the last row's values win.
						while (myReader.Read())
						{
							this.ID = myReader.GetInt32(0);
							this.Title = myReader.GetString(1);
							this.AlternativeTitle = myReader.GetValue(2).ToString();
							this.DisplayText = myReader.GetString(3);
							this.WrittenBy = myReader.GetValue(4).ToString();
							this.Copyright = myReader.GetValue(5).ToString();
							this.BackgroundImage = myReader.GetValue(6).ToString();
							this.Footer = this.Title;
							if (this.WrittenBy.Length > 0)
							{
								this.Footer += "\r\nWritten by: " + this.WrittenBy;
							}
							if (this.Copyright.Length > 0)
							{
								this.Footer += "\r\nCopyright: " + this.Copyright;
							}
							this.Footer += "\r\nUsed with permission, CCL Number " + GlobalVars.global_CCLNumber;
							// Only a background path stored relative, starting with a backslash,
							// is joined to the image folder, and Save strips that folder again.
							// For example, \dawn.jpg with image folder D:\Pics becomes
							// D:\Pics\dawn.jpg.
							if (this.BackgroundImage.Length > 0 && this.BackgroundImage.StartsWith("\\"))
							{
								this.BackgroundImage = GlobalVars.global_ImagePath + this.BackgroundImage;
							}
							// Each color is stored as three columns of 0 to 255. Byte.Parse throws
							// on a null (empty text) or on an out-of-range value, and that lands
							// in the general catch below.
							this.BackgroundColor = System.Windows.Media.Color.FromRgb(Byte.Parse(myReader.GetValue(7).ToString()),
																																				 Byte.Parse(myReader.GetValue(8).ToString()),
																																				 Byte.Parse(myReader.GetValue(9).ToString()));
							// The stored names must match the enum names that Save writes with
							// ToString, because this Enum.Parse call is case-sensitive.
							this.TextStyle = (TextStyleEnum)Enum.Parse(typeof(TextStyleEnum), myReader.GetString(10));
							this.TextAlign = (TextAlignment)Enum.Parse(typeof(TextAlignment), myReader.GetString(11));
							this.VerticalTextAlign = (AlignmentY)Enum.Parse(typeof(AlignmentY), myReader.GetString(12));
							this.ForeColor = System.Windows.Media.Color.FromRgb(Byte.Parse(myReader.GetValue(13).ToString()),
																																	Byte.Parse(myReader.GetValue(14).ToString()),
																																	Byte.Parse(myReader.GetValue(15).ToString()));
							this.FontFamily = new FontFamily(myReader.GetString(16));
							// The font size column must hold a 16-bit integer for GetInt16 to
							// succeed.
							this.FontSize = myReader.GetInt16(17);
							this.MarginLeft = myReader.GetInt32(18);
							this.MarginRight = myReader.GetInt32(19);
							this.MarginTop = myReader.GetInt32(20);
							this.MarginBottom = myReader.GetInt32(21);
							this.OutlineColor = System.Windows.Media.Color.FromRgb(Byte.Parse(myReader.GetValue(22).ToString()),
																																		Byte.Parse(myReader.GetValue(23).ToString()),
																																		Byte.Parse(myReader.GetValue(24).ToString()));
							this.ShadowColor = System.Windows.Media.Color.FromRgb(Byte.Parse(myReader.GetValue(25).ToString()),
																																	Byte.Parse(myReader.GetValue(26).ToString()),
																																	Byte.Parse(myReader.GetValue(27).ToString()));
						}
					}
					else
					{
						// When no row matches, the song is marked unsaved (ID -1) and shows a
						// not-found title with the global defaults, so a later Save would insert
						// it as a new song.
						this.ID = -1;
						this.Title = "Song not found";
						this.AlternativeTitle = "";
						this.DisplayText = "";
						this.WrittenBy = "";
						this.Copyright = "";
						this.BackgroundImage = GlobalVars.global_SongsBackground;
						this.Footer = "";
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
					myReader.Close();
				}
				catch (OleDbException ex)
				{
					// Only the first provider error is shown, and Load returns normally from both
					// catch branches.
					MessageBox.Show(ex.Errors[0].Message, "Error loading", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, "Error loading ", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
		}
		/// <summary>
		/// Checks that the title is filled, then inserts or updates depending on ID. Returns true
		/// only when the database call succeeds, and reports errors in a message box as false
		/// instead of throwing.
		/// </summary>
		public override bool Save()
		{
			string errMessage = "";
			// Each failed check appends a line, and all the lines are shown together in one
			// message box. Only an empty title is checked.
			if (this.Title.Length == 0)
			{
				errMessage += " - enter a title\r\n";
			}
			if (errMessage.Length > 0)
			{
				MessageBox.Show("Please correct the following:\r\n" + errMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				return false;
			}
			else
			{
				// A song that has never been stored is inserted, and any other ID updates that
				// row.
				if (this.ID == -1)
				{
					string sql = "qappScheduleItem";
					using (OleDbConnection myConnection = new OleDbConnection(this.conn))

					{
						// Stores the background relative to the image folder, reversing Load's
						// prefixing. For example, D:\Pics\dawn.jpg with image folder D:\Pics is
						// stored as \dawn.jpg. Replace removes every occurrence of the folder
						// text.
						string imgpath = this.BackgroundImage;
						// test if string contains.....
						if (imgpath.Replace(GlobalVars.global_ImagePath, "") != imgpath)// if it contains the logofilepath
						{
							imgpath = imgpath.Replace(GlobalVars.global_ImagePath, "");// remove it and just store \filename
						}
						OleDbCommand myCommand = new OleDbCommand(sql, myConnection);
						myCommand.CommandType = System.Data.CommandType.StoredProcedure;

						// OleDb binds these parameters by position, not by name, so this order
						// must match the parameter order of qappScheduleItem.
						myCommand.Parameters.AddWithValue("@sTitle", this.Title);
						myCommand.Parameters.AddWithValue("@sAltTitle", this.AlternativeTitle);
						myCommand.Parameters.AddWithValue("@sLyrics", this.DisplayText);
						myCommand.Parameters.AddWithValue("@sWrittenBy", this.WrittenBy);
						myCommand.Parameters.AddWithValue("@sCopyright", this.Copyright);
						myCommand.Parameters.AddWithValue("@sBackgroundImage", imgpath);
						myCommand.Parameters.AddWithValue("@sTextStyle", this.TextStyle.ToString());
						myCommand.Parameters.AddWithValue("@sTextAlign", this.TextAlign.ToString());
						myCommand.Parameters.AddWithValue("@sVerticalTextAlign", this.VerticalTextAlign.ToString());
						myCommand.Parameters.AddWithValue("@iForeColorR", this.ForeColor.R);
						myCommand.Parameters.AddWithValue("@iForeColorG", this.ForeColor.G);
						myCommand.Parameters.AddWithValue("@iForeColorB", this.ForeColor.B);
						myCommand.Parameters.AddWithValue("@sFontFamily", this.FontFamily.Source);
						myCommand.Parameters.AddWithValue("@iFontSize", this.FontSize.ToString());
						myCommand.Parameters.AddWithValue("@iMarginLeft", this.MarginLeft);
						myCommand.Parameters.AddWithValue("@iMarginRight", this.MarginRight);
						myCommand.Parameters.AddWithValue("@iMarginTop", this.MarginTop);
						myCommand.Parameters.AddWithValue("@iMarginBottom", this.MarginBottom);
						myCommand.Parameters.AddWithValue("@iBackgroundColorR", this.BackgroundColor.R);
						myCommand.Parameters.AddWithValue("@iBackgroundColorG", this.BackgroundColor.G);
						myCommand.Parameters.AddWithValue("@iBackgroundColorB", this.BackgroundColor.B);
						myCommand.Parameters.AddWithValue("@iOutlineColorR", this.OutlineColor.R);
						myCommand.Parameters.AddWithValue("@iOutlineColorG", this.OutlineColor.G);
						myCommand.Parameters.AddWithValue("@iOutlineColorB", this.OutlineColor.B);
						myCommand.Parameters.AddWithValue("@iShadowColorR", this.ShadowColor.R);
						myCommand.Parameters.AddWithValue("@iShadowColorG", this.ShadowColor.G);
						myCommand.Parameters.AddWithValue("@iShadowColorB", this.ShadowColor.B);
						// The type name is what SongCollection filters on.
						myCommand.Parameters.AddWithValue("@sType", GlobalVars.const_SongType);

						try
						{
							myConnection.Open();
							myCommand.ExecuteNonQuery();

							// get the just added ID
							OleDbCommand myCommand2 = new OleDbCommand("qryLastScheduleItem", myConnection);
							myCommand2.CommandType = System.Data.CommandType.StoredProcedure;
							// This runs on the same open connection right after the insert.
							// Keeping the new ID makes a later Save on this object update the row
							// instead of inserting a second one. If the query returns no rows, ID
							// stays -1 and the method still returns true.
							OleDbDataReader myReader = myCommand2.ExecuteReader();
							if (myReader.HasRows)
							{
								while (myReader.Read())
								{
									this.ID = myReader.GetInt32(0);
								}
							}
							return true;
						}
						catch (OleDbException ex)
						{
							// Jet reports a duplicate title (a unique index violation) as error
							// 3022; any other database error is shown as is.
							if (ex.Errors[0].SQLState == "3022")
							{
								MessageBox.Show("This title is already used. Please modify the title and try again", "Duplicate title", MessageBoxButton.OK, MessageBoxImage.Hand);
							}
							else
							{
								MessageBox.Show(ex.Errors[0].Message, "Error saving", MessageBoxButton.OK, MessageBoxImage.Hand);
							}
							return false;
						}
						catch (Exception e)
						{
							MessageBox.Show(e.Message, "Error saving", MessageBoxButton.OK, MessageBoxImage.Hand);
							return false;
						}
					}
				}
				else
				{
					string sql = "qupdScheduleItem";
					using (OleDbConnection myConnection = new OleDbConnection(this.conn))
					{
						// The null fallback keeps Replace from being called on null when no
						// background is set.
						string imgpath = this.BackgroundImage ?? "";
						// test if string contains.....
						if (imgpath.Replace(GlobalVars.global_ImagePath, "") != imgpath)// if it contains the logofilepath
						{
							imgpath = imgpath.Replace(GlobalVars.global_ImagePath, "");// remove it and just store \filename
						}
						OleDbCommand myCommand = new OleDbCommand(sql, myConnection);
						myCommand.CommandType = System.Data.CommandType.StoredProcedure;

						// The ID comes first, so qupdScheduleItem's parameter list must start with
						// it, followed by the same fields in the same order as the insert, without
						// the type.
						myCommand.Parameters.AddWithValue("@intID", this.ID);
						myCommand.Parameters.AddWithValue("@sTitle", this.Title);
						myCommand.Parameters.AddWithValue("@sAltTitle", this.AlternativeTitle);
						myCommand.Parameters.AddWithValue("@sLyrics", this.DisplayText);
						myCommand.Parameters.AddWithValue("@sWrittenBy", this.WrittenBy);
						myCommand.Parameters.AddWithValue("@sCopyright", this.Copyright);
						myCommand.Parameters.AddWithValue("@sBackgroundImage", imgpath);
						myCommand.Parameters.AddWithValue("@sTextStyle", this.TextStyle.ToString());
						myCommand.Parameters.AddWithValue("@sTextAlign", this.TextAlign.ToString());
						myCommand.Parameters.AddWithValue("@sVerticalTextAlign", this.VerticalTextAlign.ToString());
						myCommand.Parameters.AddWithValue("@iForeColorR", this.ForeColor.R);
						myCommand.Parameters.AddWithValue("@iForeColorG", this.ForeColor.G);
						myCommand.Parameters.AddWithValue("@iForeColorB", this.ForeColor.B);
						myCommand.Parameters.AddWithValue("@sFontFamily", this.FontFamily.Source);
						myCommand.Parameters.AddWithValue("@iFontSize", this.FontSize);
						myCommand.Parameters.AddWithValue("@iMarginLeft", this.MarginLeft);
						myCommand.Parameters.AddWithValue("@iMarginRight", this.MarginRight);
						myCommand.Parameters.AddWithValue("@iMarginTop", this.MarginTop);
						myCommand.Parameters.AddWithValue("@iMarginBottom", this.MarginBottom);
						myCommand.Parameters.AddWithValue("@iBackgroundColorR", this.BackgroundColor.R);
						myCommand.Parameters.AddWithValue("@iBackgroundColorG", this.BackgroundColor.G);
						myCommand.Parameters.AddWithValue("@iBackgroundColorB", this.BackgroundColor.B);
						myCommand.Parameters.AddWithValue("@iOutlineColorR", this.OutlineColor.R);
						myCommand.Parameters.AddWithValue("@iOutlineColorG", this.OutlineColor.G);
						myCommand.Parameters.AddWithValue("@iOutlineColorB", this.OutlineColor.B);
						myCommand.Parameters.AddWithValue("@iShadowColorR", this.ShadowColor.R);
						myCommand.Parameters.AddWithValue("@iShadowColorG", this.ShadowColor.G);
						myCommand.Parameters.AddWithValue("@iShadowColorB", this.ShadowColor.B);


						try
						{
							myConnection.Open();
							myCommand.ExecuteNonQuery();
							return true;
						}
						catch (OleDbException ex)
						{
							// The duplicate-title case is handled the same way as in the insert
							// branch.
							if (ex.Errors[0].SQLState == "3022")
							{
								MessageBox.Show("This title is already used. Please modify the title and try again", "Duplicate title", MessageBoxButton.OK, MessageBoxImage.Hand);
							}
							else
							{
								MessageBox.Show(ex.Errors[0].Message, "Error saving", MessageBoxButton.OK, MessageBoxImage.Hand);
							}
							return false;
						}
						catch (Exception e)
						{
							MessageBox.Show(e.Message, "Error saving", MessageBoxButton.OK, MessageBoxImage.Hand);
							return false;
						}
					}
				}
			}
		}
		/// <summary>
		/// Deletes the row by ID, then runs the base class's delete. There is no catch, so a
		/// database error reaches the caller and base.Delete is not run.
		/// </summary>
		public override bool Delete()
		{
			string sql = "qdelScheduleItem";
			using (OleDbConnection myConnection = new OleDbConnection(this.conn))
			{
				OleDbCommand myCommand = new OleDbCommand(sql, myConnection);
				myCommand.CommandType = System.Data.CommandType.StoredProcedure;
				myCommand.Parameters.AddWithValue("@intID", this.ID);

				myConnection.Open();
				myCommand.ExecuteNonQuery();
				base.Delete();
				return true;
			}
		}
		/// <summary>
		/// Describes the song as a single XML element with its ID, title and full type name.
		/// </summary>
		public override string ToString()
		{
			// Title is escaped, so a quote or ampersand in it keeps the markup well-formed.
			return "<item id='" + this.ID + "' title='" + System.Security.SecurityElement.Escape(this.Title) + "' type='" + this.GetType().ToString() + "' />";
		}
		public System.Windows.Documents.FlowDocument ToDocument()
		{
			System.Windows.Documents.FlowDocument doc = new System.Windows.Documents.FlowDocument();

			return doc;
		}
		/// <summary>
		/// Fills the PrintSong.xaml template, read as an application resource, with the title,
		/// lyrics and footer. The template must contain elements named Title, Lyrics and Footer of
		/// the cast types. The wait cursor covers the template load and is cleared before
		/// returning.
		/// </summary>
		public override FlowDocument ToPrintDocument()
		{
			Mouse.OverrideCursor = Cursors.Wait;
			// FlowDocument is inherited from the base class. Only the plain text of its blocks is
			// copied below, so inline formatting does not carry over.
			FlowDocument document = FlowDocument;

			Uri uri = new Uri("Documents/PrintSong.xaml", UriKind.Relative);
			System.Windows.Resources.StreamResourceInfo si = Application.GetResourceStream(uri);
			XamlReader xr = new XamlReader();
			FlowDocument doc = (FlowDocument)xr.LoadAsync(si.Stream);

			TextBlock titleText = (TextBlock)doc.FindName("Title");
			titleText.Text = this.Title;

			Paragraph lyricsPara = (Paragraph)doc.FindName("Lyrics");
			foreach (Block block in document.Blocks)
			{
				// Each block becomes one text run followed by two line breaks, so the printed
				// blocks are separated by a blank line.
				lyricsPara.Inlines.Add(new TextRange(block.ContentStart, block.ContentEnd).Text);
				lyricsPara.Inlines.Add(new LineBreak());
				lyricsPara.Inlines.Add(new LineBreak());
			}

			TextBlock footer = (TextBlock)doc.FindName("Footer");
			footer.Text = this.Footer;

			Mouse.OverrideCursor = null;

			return doc;
		}
		#endregion
	}
	/// <summary>
	/// The full list of stored songs, filled once when the collection is constructed. Update is
	/// private, so getting a fresh list means creating a new collection.
	/// </summary>
	public class SongCollection : ObservableCollection<Song>
	{
		#region Constructors
		public SongCollection()
		{
			Update();
		}
		#endregion
		#region Methods
		/// <summary>
		/// Clears the list, asks qryGetScheduleItems for the IDs of items of the song type, and
		/// loads each one as a Song. Each Song issues its own query on a separate connection while
		/// this reader is still open. An error is shown in a message box, and the songs added
		/// before it stay in the list.
		/// </summary>
		private void Update()
		{
			this.Clear();
			string sql = "qryGetScheduleItems";
			using (OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" +
														"Data Source=" + GlobalVars.global_SongsDB + ";" +
														"Persist Security Info=False"))
			{
				OleDbCommand myCommand = new OleDbCommand(sql, myConnection);
				myCommand.CommandType = System.Data.CommandType.StoredProcedure;
				// The song type constant matches the one Save writes as @sType, so songs inserted
				// by Save appear in this list.
				myCommand.Parameters.AddWithValue("@sType", GlobalVars.const_SongType);

				try
				{
					myConnection.Open();
					OleDbDataReader myReader = myCommand.ExecuteReader();
					while (myReader.Read())
					{
						this.Add(new Song(myReader.GetInt32(0)));
					}
					myReader.Close();
				}
				catch (OleDbException ex)
				{
					MessageBox.Show(ex.Errors[0].Message, "Error loading songs", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, "Error loading songs", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
		}
		#endregion
	}
}
