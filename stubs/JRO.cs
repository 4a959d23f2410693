// Stand-in for the Jet and Replication Objects (JRO) COM library, which can't be had here. The
// Jet engine is not rebuilt: CompactDatabase writes the destination database as a copy of the
// source file, and fails, as the engine does, when the destination already exists.
using System.Data.OleDb;
using System.IO;

namespace JRO
{
    public interface JetEngine
    {
        void CompactDatabase(string SourceConnection, string Destconnection);
    }

    public class JetEngineClass : JetEngine
    {
        /// <summary>
        /// Both arguments are OLE DB connection strings; their Data Source names the files.
        /// </summary>
        public void CompactDatabase(string SourceConnection, string Destconnection)
        {
            File.Copy(new OleDbConnectionStringBuilder(SourceConnection).DataSource,
                new OleDbConnectionStringBuilder(Destconnection).DataSource, false);
        }
    }
}
