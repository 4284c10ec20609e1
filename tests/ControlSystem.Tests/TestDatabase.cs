/*
 * Rebuilds both SQLite database files from the db/ scripts so that each test starts from the same
 * rows. Reset builds the monitor file and then the manage file. For each file, Build drops every
 * table and view it finds, then runs the schema script and after it the data script.
 */
using System.IO;
using Mono.Data.Sqlite;

// Every test shares the two database files, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ControlSystem.Tests
{
    /// <summary>
    /// Builds the two databases that App.config names (in the test's working folder) from the scripts in db/.
    /// </summary>
    public static class TestDatabase
    {
        public const string Monitor = "DRAROVEL.db";
        public const string Manage = "Manage.db";

        public static void Reset()
        {
            Build(Monitor, "monitor.sql", "monitor-data.sql");
            Build(Manage, "manage.sql", "manage-data.sql");
        }

        private static void Build(string file, params string[] scripts)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + file))
            {
                c.Open();
                using (SqliteCommand q = new SqliteCommand("SELECT type, name FROM sqlite_master WHERE type IN ('table','view')", c))
                using (SqliteDataReader r = q.ExecuteReader())
                {
                    System.Text.StringBuilder drop = new System.Text.StringBuilder();
                    while (r.Read()) drop.AppendFormat("DROP {0} IF EXISTS \"{1}\";", r.GetString(0), r.GetString(1));
                    // The reader on sqlite_master is closed first, because SQLite refuses the
                    // drops while it is still open on the same connection.
                    r.Close();
                    if (drop.Length > 0) Run(c, drop.ToString());
                }
                foreach (string s in scripts)
                {
                    // Scripts come from db/ under the test output folder, while the database files
                    // are written to the working folder.
                    Run(c, File.ReadAllText(Path.Combine(Dir, "db", s)));
                }
            }
        }

        public static void Run(SqliteConnection c, string sql)
        {
            // A blank script is skipped rather than run.
            if (sql.Trim().Length == 0) return;
            using (SqliteCommand cmd = new SqliteCommand(sql, c)) cmd.ExecuteNonQuery();
        }

        private static string Dir { get { return System.AppDomain.CurrentDomain.BaseDirectory; } }
    }
}
