// STAND-IN for Microsoft SQL Server and its ADO.NET provider System.Data.SqlClient, which cannot be had here.
// App.config registers SqlStandInFactory under the invariant name "System.Data.SqlClient"; "Data Source" is a
// SQLite database file, and every statement is run by SQLite (Mono.Data.Sqlite) after translating the T-SQL
// forms that the project's SQL uses and SQLite lacks:
//   SELECT [DISTINCT] TOP n ...          -> SELECT [DISTINCT] ... LIMIT n
//   GETDATE()                            -> datetime('now','localtime')
//   DATEDIFF(day, a, b)                  -> whole days from a to b (julianday)
//   BACKUP DATABASE x TO DISK = 'file'   -> VACUUM INTO 'file'
//   dbo.<name>                           -> <name>
//   + beside a string literal            -> ||
//   a number glued to a keyword (=5and)  -> =5 and
// All connections to one file share one SQLite connection. A transaction holds the file for its thread until
// it ends, the way SQL Server's locks hold other sessions: statements of other threads wait for it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class SqlStandInFactory : DbProviderFactory
    {
        public static readonly SqlStandInFactory Instance = new SqlStandInFactory();

        public override DbConnection CreateConnection() { return new SqlStandInConnection(); }
        public override DbCommand CreateCommand() { return new SqlStandInCommand(); }
        public override DbDataAdapter CreateDataAdapter() { return new SqlStandInDataAdapter(); }
        public override DbParameter CreateParameter() { return new SqliteParameter(); }
    }

    public sealed class SqlStandInDataAdapter : DbDataAdapter
    {
    }

    /// <summary>One database file: its SQLite connection and the lock that a transaction holds.</summary>
    internal sealed class SharedDatabase
    {
        private static readonly Dictionary<string, SharedDatabase> all = new Dictionary<string, SharedDatabase>();
        public readonly SqliteConnection Connection;
        public readonly object Gate = new object();

        private SharedDatabase(string file)
        {
            Connection = new SqliteConnection("Data Source=" + file + ";Default Timeout=30");
            Connection.Open();
        }

        public static SharedDatabase For(string file)
        {
            string path = Path.GetFullPath(file);
            lock (all)
            {
                SharedDatabase db;
                if (!all.TryGetValue(path, out db))
                {
                    if (!File.Exists(path))
                    {
                        throw new InvalidOperationException("Cannot open database \"" + path + "\": the file does not exist.");
                    }
                    db = new SharedDatabase(path);
                    all[path] = db;
                }
                return db;
            }
        }
    }

    public sealed class SqlStandInConnection : DbConnection
    {
        private string _connectionString = "";
        private string _dataSource = "";
        private ConnectionState _state = ConnectionState.Closed;
        internal SharedDatabase Db;

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value ?? "";
                DbConnectionStringBuilder b = new DbConnectionStringBuilder { ConnectionString = _connectionString };
                object ds;
                _dataSource = b.TryGetValue("Data Source", out ds) ? ds.ToString() : "";
            }
        }

        public override string Database { get { return Path.GetFileNameWithoutExtension(_dataSource); } }
        public override string DataSource { get { return _dataSource; } }
        public override string ServerVersion { get { return "SQLite"; } }
        public override ConnectionState State { get { return _state; } }

        /// <summary>
        /// Throws NotSupportedException, whereas SqlConnection.ChangeDatabase switches the open
        /// connection to the named database.
        /// </summary>
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }

        public override void Open()
        {
            Db = SharedDatabase.For(_dataSource);
            _state = ConnectionState.Open;
        }

        /// <summary>
        /// Only marks this object closed; the shared SQLite connection stays open and Db stays set,
        /// whereas SqlConnection.Close releases its server connection.
        /// </summary>
        public override void Close() { _state = ConnectionState.Closed; }

        /// <summary>
        /// The requested isolationLevel is ignored: every transaction is a plain SQLite BEGIN on
        /// the shared connection and reports Serializable, whereas SqlConnection.BeginTransaction
        /// applies the level it is given.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            Monitor.Enter(Db.Gate);
            try
            {
                using (SqliteCommand c = new SqliteCommand("BEGIN", Db.Connection)) c.ExecuteNonQuery();
            }
            catch
            {
                Monitor.Exit(Db.Gate);
                throw;
            }
            return new SqlStandInTransaction(this);
        }

        protected override DbCommand CreateDbCommand() { return new SqlStandInCommand { Connection = this }; }
    }

    public sealed class SqlStandInTransaction : DbTransaction
    {
        private readonly SqlStandInConnection _conn;
        private bool _done;

        internal SqlStandInTransaction(SqlStandInConnection conn) { _conn = conn; }

        protected override DbConnection DbConnection { get { return _conn; } }
        public override IsolationLevel IsolationLevel { get { return IsolationLevel.Serializable; } }
        public override void Commit() { End("COMMIT"); }
        public override void Rollback() { End("ROLLBACK"); }

        private void End(string sql)
        {
            if (_done) throw new InvalidOperationException("The transaction has already ended.");
            _done = true;
            try
            {
                using (SqliteCommand c = new SqliteCommand(sql, _conn.Db.Connection)) c.ExecuteNonQuery();
            }
            finally
            {
                Monitor.Exit(_conn.Db.Gate);
            }
        }
    }

    public sealed class SqlStandInCommand : DbCommand
    {
        private readonly SqliteCommand _inner = new SqliteCommand();

        public override string CommandText { get; set; }
        /// <summary>
        /// Stored but never applied, so a statement is not cut off after the timeout as SqlCommand
        /// does (30 seconds by default).
        /// </summary>
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return _inner.Parameters; } }
        protected override DbTransaction DbTransaction { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        /// <summary>
        /// Both do nothing, whereas SqlCommand cancels a running command or prepares the statement
        /// on the server.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new SqliteParameter(); }

        private T Run<T>(Func<SqliteCommand, T> run)
        {
            // Neither connection state nor Transaction is checked: SqlCommand throws
            // InvalidOperationException on a closed connection or a pending transaction it was not
            // given, while here the statement runs on the shared SQLite connection inside any
            // transaction open there.
            SharedDatabase db = ((SqlStandInConnection)DbConnection).Db;
            lock (db.Gate)
            {
                _inner.Connection = db.Connection;
                _inner.CommandText = Translate(CommandText);
                return run(_inner);
            }
        }

        public override int ExecuteNonQuery() { return Run(c => c.ExecuteNonQuery()); }
        public override object ExecuteScalar() { return Run(c => c.ExecuteScalar()); }

        /// <summary>
        /// The behavior argument is ignored and all results are read into memory before the reader
        /// is returned, whereas a SqlDataReader streams rows from the server and honours flags such
        /// as CloseConnection.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            DataSet ds = Run(c =>
            {
                DataSet d = new DataSet();
                new SqliteDataAdapter(c).Fill(d);
                return d;
            });
            if (ds.Tables.Count == 0) ds.Tables.Add();
            DataTable[] tables = new DataTable[ds.Tables.Count];
            ds.Tables.CopyTo(tables, 0);
            return new DataTableReader(tables);
        }

        private static readonly Regex Top = new Regex(@"^(\s*SELECT\s+(DISTINCT\s+)?)TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
        private static readonly Regex Backup = new Regex(@"^\s*BACKUP\s+DATABASE\s+\w+\s+TO\s+DISK\s*=\s*('(?:[^']|'')*')\s*;?\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex Getdate = new Regex(@"\bGETDATE\s*\(\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex DboPrefix = new Regex(@"\bdbo\s*\.\s*", RegexOptions.IgnoreCase);

        /// <summary>Rewrites the T-SQL forms listed at the top of this file; string literals are left alone.</summary>
        public static string Translate(string sql)
        {
            Match m = Backup.Match(sql);
            if (m.Success) return "VACUUM INTO " + m.Groups[1].Value;
            StringBuilder sb = new StringBuilder();
            List<string> parts = SplitLiterals(sql);
            for (int i = 0; i < parts.Count; i++)
            {
                string p = parts[i];
                if (p.StartsWith("'")) { sb.Append(p); continue; }
                p = DboPrefix.Replace(p, "");
                p = Getdate.Replace(p, "datetime('now','localtime')");
                p = Regex.Replace(p, @"(?<![\w.])(\d+)(?=[A-Za-z_])", "$1 ");
                if (i > 0) p = Regex.Replace(p, @"^(\s*)\+", "$1||");
                if (i + 1 < parts.Count) p = Regex.Replace(p, @"\+(\s*)$", "||$1");
                sb.Append(p);
            }
            sql = DateDiff(sb.ToString());
            m = Top.Match(sql);
            if (m.Success)
            {
                sql = m.Groups[1].Value + sql.Substring(m.Length).TrimEnd().TrimEnd(';') + " LIMIT " + m.Groups[3].Value;
            }
            return sql;
        }

        /// <summary>Splits into alternating code and 'literal' pieces.</summary>
        private static List<string> SplitLiterals(string sql)
        {
            List<string> parts = new List<string>();
            int start = 0, i = 0;
            while (i < sql.Length)
            {
                if (sql[i] != '\'') { i++; continue; }
                parts.Add(sql.Substring(start, i - start));
                int j = i + 1;
                while (j < sql.Length && (sql[j] != '\'' || (j + 1 < sql.Length && sql[j + 1] == '\'')))
                {
                    j += sql[j] == '\'' ? 2 : 1;
                }
                j = Math.Min(j + 1, sql.Length);
                parts.Add(sql.Substring(i, j - i));
                start = i = j;
            }
            parts.Add(sql.Substring(start));
            return parts;
        }

        private static string DateDiff(string sql)
        {
            Match m = Regex.Match(sql, @"\bDATEDIFF\s*\(\s*day\s*,", RegexOptions.IgnoreCase);
            if (!m.Success) return sql;
            int depth = 0, comma = -1, end = -1;
            for (int i = m.Index + m.Length; i < sql.Length && end < 0; i++)
            {
                char c = sql[i];
                if (c == '\'') { i = sql.IndexOf('\'', i + 1); continue; }
                if (c == '(') depth++;
                else if (c == ')') { if (depth == 0) end = i; else depth--; }
                else if (c == ',' && depth == 0) comma = i;
            }
            string a = sql.Substring(m.Index + m.Length, comma - m.Index - m.Length);
            string b = sql.Substring(comma + 1, end - comma - 1);
            string days = "CAST(julianday(date(" + b + ")) - julianday(date(" + a + ")) AS INTEGER)";
            return DateDiff(sql.Substring(0, m.Index) + days + sql.Substring(end + 1));
        }
    }
}
