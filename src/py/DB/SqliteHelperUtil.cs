using Microsoft.Data.Sqlite;
using System;
using System.IO;

namespace py.DB
{
    /// <summary>
    /// The local settings database beside the program: one key/value table.
    /// </summary>
    public class SqliteHelperUtil
    {
        private static readonly SqliteHelperUtil instance = new SqliteHelperUtil();

        public static SqliteHelperUtil Instance
        {
            get { return instance; }
        }

        public readonly string DbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.db");

        private SqliteHelperUtil()
        {
        }

        /// <summary>
        /// Creates the database file and its table when they are absent; an existing database is
        /// opened and left as it is. Never throws: the start goes on without it.
        /// </summary>
        public void initDb()
        {
            try
            {
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + DbPath))
                {
                    connection.Open();
                    SqliteCommand command = connection.CreateCommand();
                    command.CommandText = "CREATE TABLE IF NOT EXISTS settings (key TEXT PRIMARY KEY, value TEXT)";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Utils.Log.log(ex.ToString());
            }
        }
    }
}
