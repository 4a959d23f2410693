/*
 * Holds the liturgy items as an observable list that fills itself from the database when it is
 * created. Update runs one query for the IDs tagged with the liturgy type, then builds each item
 * through the Liturgy(int) constructor, which opens its own connection and loads that row, so N
 * items cost N+1 queries.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.OleDb;
using System.Windows;

namespace TelriTra.WorshipManager
{
    public class LiturgyCollection : ObservableCollection<Liturgy>
    {
        public LiturgyCollection()
            : base()
        {
            Update();
        }

        void Update()
        {
            // Because the list is cleared first, a failed load leaves only the items that were
            // added before the error.
            this.Clear();

            String sql = "qryGetScheduleItems";
            using (OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + GlobalVars.global_SongsDB + ";Persist Security Info=False"))
            {
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@sType", GlobalVars.const_LiturgyType);
                try
                {
                    conn.Open();
                    OleDbDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        this.Add(new Liturgy(rdr.GetInt32(0)));
                    }
                    rdr.Close();
                }
                catch (OleDbException ex)
                {
                    MessageBox.Show(ex.Errors[0].Message, "Error loading liturgy", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error loading liturgy", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
