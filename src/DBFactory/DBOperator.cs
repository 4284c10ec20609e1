/*
 * Wraps one database connection chosen by two appSettings keys, one naming the connection string
 * and one naming the provider. The first command builds and opens the connection, resolving the
 * provider through the system.data section before falling back to the built-in registration; later
 * commands reuse it and reopen it if it was closed. Every command goes through CreateCommand,
 * which binds positional arguments and attaches the instance's current transaction, so TransBegin
 * must come before the statements meant to join it.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace DBFactory
{
    /// <summary>
    /// 数据库访问对象：按配置文件中的连接串和提供方名称访问一个数据库。
    /// 需要时自动打开连接；每个实例持有一个事务，TransBegin 与 TransCommit/TransRollback 之间的语句都加入该事务；
    /// SQL 出错时抛出异常。只在打开连接时加锁，执行语句时不持锁，以免与数据库的锁互相等待。
    /// </summary>
    public class DBOperator
    {
        private readonly string _connStringKey;
        private readonly string _factoryKey;
        /// <summary>
        /// Set together with _conn on first open; ExceSQL needs it to build the data adapter.
        /// </summary>
        private DbProviderFactory _factory;
        private DbConnection _conn;
        private DbTransaction _trans;
        /// <summary>
        /// Guards creating and opening _conn, so two threads sharing one instance do not both build
        /// a connection.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// 调度数据库（配置项 ConnString、DBFactory）
        /// </summary>
        public DBOperator() : this("ConnString", "DBFactory")
        {
        }

        /// <summary>
        /// 由配置项名称指定的数据库，例如 ("ManConnString", "ManDBFactory")
        /// </summary>
        public DBOperator(string connStringKey, string factoryKey)
        {
            _connStringKey = connStringKey;
            _factoryKey = factoryKey;
        }

        /// <summary>
        /// 读取配置文件 appSettings 中的值，出错时返回 null
        /// </summary>
        public string GetValue(string key)
        {
            try
            {
                return ConfigurationManager.AppSettings[key];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Maps the provider setting to an invariant name: "OleDBFactory" gives System.Data.OleDb,
        /// while a missing setting or any unlisted value gives System.Data.SqlClient.
        /// </summary>
        private static string ProviderName(string factoryName)
        {
            switch (factoryName)
            {
                case "OracleDBFactory": return "System.Data.OracleClient";
                case "OleDBFactory": return "System.Data.OleDb";
                default: return "System.Data.SqlClient";
            }
        }

        /// <summary>
        /// 按配置文件 system.data 中登记的提供方创建工厂（Mono 的 DbProviderFactories 不让配置文件替换内置的登记）
        /// </summary>
        private static DbProviderFactory GetFactory(string invariantName)
        {
            DataSet config = ConfigurationManager.GetSection("system.data") as DataSet;
            if (config != null && config.Tables.Count > 0)
            {
                // Only the first row whose InvariantName matches is used; with no match the loop
                // falls through to the built-in lookup.
                foreach (DataRow row in config.Tables[0].Select("InvariantName = '" + invariantName + "'"))
                {
                    return DbProviderFactories.GetFactory(row);
                }
            }
            return DbProviderFactories.GetFactory(invariantName);
        }

        private DbConnection Connection()
        {
            lock (_lock)
            {
                EnsureOpen();
                return _conn;
            }
        }

        private void EnsureOpen()
        {
            // Both settings are read only when the connection is first created, so a changed
            // connection string reaches a new DBOperator but not one that has already connected.
            if (_conn == null)
            {
                _factory = GetFactory(ProviderName(GetValue(_factoryKey)));
                DbConnection conn = _factory.CreateConnection();
                conn.ConnectionString = GetValue(_connStringKey);
                _conn = conn;
            }
            if (_conn.State != ConnectionState.Open)
            {
                _conn.Open();
            }
        }

        private DbCommand CreateCommand(string sql, object[] args)
        {
            DbCommand cmd = Connection().CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = _trans;
            for (int i = 0; args != null && i < args.Length; i++)
            {
                DbParameter p = cmd.CreateParameter();
                // Arguments bind by position: args {5, null} become @p0 = 5 and @p1 = DBNull.
                p.ParameterName = "@p" + i;
                p.Value = args[i] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        /// <summary>
        /// 测试并打开连接，失败时返回 false
        /// </summary>
        public bool Open()
        {
            lock (_lock)
            {
                try
                {
                    EnsureOpen();
                    return true;
                }
                catch
                {
                    // Dropping the failed connection makes the next call re-read both settings and
                    // build a fresh one.
                    _conn = null;
                    return false;
                }
            }
        }

        public void Close()
        {
            lock (_lock)
            {
                if (_conn != null)
                {
                    _conn.Close();
                }
            }
        }

        /// <summary>
        /// 执行SQL语句；查询时返回的 DataSet 总含 Tables[0]。args 依次对应 @p0、@p1…
        /// </summary>
        public DataSet ExceSQL(string sql, params object[] args)
        {
            DataSet ds = new DataSet();
            using (DbCommand cmd = CreateCommand(sql, args))
            {
                // CreateCommand has already opened the connection, so _factory is set by this
                // point.
                DbDataAdapter da = _factory.CreateDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(ds);
            }
            if (ds.Tables.Count == 0)
            {
                // A statement that returns no result set leaves ds empty; adding an empty table
                // keeps Tables[0] valid for callers such as Exists.
                ds.Tables.Add();
            }
            return ds;
        }

        /// <summary>
        /// 执行SQL语句，返回影响的行数
        /// </summary>
        public int ExecuteSql(string sql, params object[] args)
        {
            using (DbCommand cmd = CreateCommand(sql, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 返回第一行第一列的值，没有行或值为空时返回 null
        /// </summary>
        public object GetSingle(string sql, params object[] args)
        {
            using (DbCommand cmd = CreateCommand(sql, args))
            {
                object o = cmd.ExecuteScalar();
                // ExecuteScalar gives null when there are no rows and DBNull when the value is
                // NULL; both come back as null.
                return o == DBNull.Value ? null : o;
            }
        }

        /// <summary>
        /// 查询有记录时返回 true
        /// </summary>
        public bool Exists(string sql)
        {
            return ExceSQL(sql).Tables[0].Rows.Count > 0;
        }

        public void TransBegin()
        {
            _trans = Connection().BeginTransaction();
        }

        public void TransCommit()
        {
            DbTransaction t = _trans;
            // The field is cleared before Commit, so even if Commit throws, later commands are no
            // longer attached to that transaction.
            _trans = null;
            t.Commit();
        }

        public void TransRollback()
        {
            DbTransaction t = _trans;
            _trans = null;
            // With no open transaction, rollback does nothing.
            if (t != null)
            {
                t.Rollback();
            }
        }
    }
}
