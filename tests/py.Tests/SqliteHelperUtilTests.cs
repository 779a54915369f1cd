/*
 * Deletes the settings database at SqliteHelperUtil.Instance.DbPath and checks that initDb creates
 * it again with a settings table that accepts key/value rows. It then calls initDb a second time
 * and checks that an inserted row is still there, so preparing the database twice keeps the saved
 * settings.
 */
using Microsoft.Data.Sqlite;
using py.DB;
using System.IO;
using Xunit;

namespace py.Tests
{
    /// <summary>Job 1, the start: the settings database MainWindow prepares.</summary>
    public class SqliteHelperUtilTests
    {
        [Fact]
        public void InitDbCreatesTheDatabaseAndASecondCallKeepsIt()
        {
            string path = SqliteHelperUtil.Instance.DbPath;
            // Pooled connections can keep the file open, which would make the delete fail;
            // clearing the pools first releases them.
            SqliteConnection.ClearAllPools();
            File.Delete(path);

            SqliteHelperUtil.Instance.initDb();
            // After a fresh start, the file must exist and hold a usable settings table.
            Assert.True(File.Exists(path));
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + path))
            {
                connection.Open();
                SqliteCommand insert = connection.CreateCommand();
                insert.CommandText = "INSERT INTO settings (key, value) VALUES ($key, $value)";
                insert.Parameters.AddWithValue("$key", "text");
                insert.Parameters.AddWithValue("$value", "草稿");
                insert.ExecuteNonQuery();
            }

            // The second call runs against an existing file that holds a row, which is the case
            // that must leave the data in place.
            SqliteHelperUtil.Instance.initDb();
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + path))
            {
                connection.Open();
                SqliteCommand select = connection.CreateCommand();
                select.CommandText = "SELECT value FROM settings WHERE key = $key";
                select.Parameters.AddWithValue("$key", "text");
                // ExecuteScalar returns the first column of the first row, which must still be the
                // inserted value.
                Assert.Equal("草稿", select.ExecuteScalar());
            }
        }
    }
}
