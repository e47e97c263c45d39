// Stand-in for SQL Server, which can't be had here: a DbProviderFactory, registered under its
// own invariant name "SqlServerStandIn" in standin.config, that hands each statement to SQLite and
// rewrites only the T-SQL the programs send (TOP n, SYSUTCDATETIME(), the sys.columns check) and
// stores a datetimeoffset parameter as SQL Server does in a DATETIME column.
// Its database file is created from db/schema.sql and seed.sql when missing. A relative Data
// Source lies in the folder named by STANDIN_DB_DIR, or in the temp folder. While a file named
// like the database plus ".down" exists, the server is down: opening a connection throws.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        public override DbConnection CreateConnection() => new StandInConnection();
        public override DbCommand CreateCommand() => new StandInCommand(new SQLiteCommand());
        public override DbParameter CreateParameter() => new SQLiteParameter();
    }

    public sealed class StandInConnection : DbConnection
    {
        private static readonly object CreateLock = new object();
        private string _connectionString = "";
        internal readonly SQLiteConnection Inner = new SQLiteConnection();

        public string DatabasePath { get; private set; }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value ?? "";
                var builder = new DbConnectionStringBuilder { ConnectionString = _connectionString };
                var source = builder.ContainsKey("Data Source") ? builder["Data Source"].ToString() : "standin.db";
                var dir = Environment.GetEnvironmentVariable("STANDIN_DB_DIR");
                DatabasePath = Path.Combine(string.IsNullOrEmpty(dir) ? Path.GetTempPath() : dir, source);
                Inner.ConnectionString = "Data Source=" + DatabasePath;
            }
        }

        public override void Open()
        {
            // Fails with InvalidOperationException, where SqlConnection reports an unreachable
            // server with a SqlException.
            if (File.Exists(DatabasePath + ".down"))
                throw new InvalidOperationException("SQL Server stand-in is down (" + DatabasePath + ".down exists).");
            lock (CreateLock)
            {
                if (!File.Exists(DatabasePath)) CreateDatabase();
            }
            Inner.Open();
        }

        private void CreateDatabase()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DatabasePath));
            var temp = DatabasePath + ".new";
            File.Delete(temp);
            using (var cn = new SQLiteConnection("Data Source=" + temp))
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandText = Rewriter.Schema(ReadResource("schema.sql")) + ReadResource("seed.sql");
                    cmd.ExecuteNonQuery();
                }
            }
            File.Move(temp, DatabasePath);
        }

        private static string ReadResource(string name)
        {
            using (var s = typeof(StandInConnection).Assembly.GetManifestResourceStream(name))
            using (var r = new StreamReader(s)) return r.ReadToEnd();
        }

        public override void Close() => Inner.Close();
        /// <summary>
        /// Always empty, whereas SqlConnection gives the name of its current database.
        /// </summary>
        public override string Database => "";
        public override string DataSource => DatabasePath;
        /// <summary>
        /// Gives the SQLite engine's version, not a SQL Server version string.
        /// </summary>
        public override string ServerVersion => "SQLite " + Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        /// <summary>
        /// Does nothing, unlike SqlConnection, which switches to the named database; the connection
        /// stays on the file in DatabasePath.
        /// </summary>
        public override void ChangeDatabase(string databaseName) { }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => Inner.BeginTransaction(isolationLevel);
        protected override DbCommand CreateDbCommand() => new StandInCommand(Inner.CreateCommand());

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class StandInCommand : DbCommand
    {
        private readonly SQLiteCommand _inner;
        private DbConnection _connection;

        internal StandInCommand(SQLiteCommand inner) { _inner = inner; }

        public override string CommandText
        {
            get { return _inner.CommandText; }
            set { _inner.CommandText = Rewriter.Statement(value); }
        }

        public override int CommandTimeout { get { return _inner.CommandTimeout; } set { _inner.CommandTimeout = value; } }
        /// <summary>
        /// Stored but never handed to the SQLite command, so StoredProcedure still runs CommandText
        /// as plain SQL, whereas SqlCommand would call the procedure of that name.
        /// </summary>
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return _inner.UpdatedRowSource; } set { _inner.UpdatedRowSource = value; } }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = value; _inner.Connection = ((StandInConnection)value)?.Inner; }
        }

        protected override DbParameterCollection DbParameterCollection => _inner.Parameters;

        protected override DbTransaction DbTransaction
        {
            get { return _inner.Transaction; }
            set { _inner.Transaction = (SQLiteTransaction)value; }
        }

        public override void Cancel() => _inner.Cancel();
        public override int ExecuteNonQuery()
        {
            // A datetimeoffset value goes into a DATETIME column as SQL Server converts it: its
            // clock time, without the offset.
            foreach (SQLiteParameter p in _inner.Parameters)
                if (p.Value is DateTimeOffset dto) { p.DbType = DbType.DateTime; p.Value = dto.DateTime; }
            return _inner.ExecuteNonQuery();
        }
        public override object ExecuteScalar() => _inner.ExecuteScalar();
        public override void Prepare() => _inner.Prepare();
        protected override DbParameter CreateDbParameter() => _inner.CreateParameter();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => _inner.ExecuteReader(behavior);

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Turns the T-SQL the programs send into SQLite's dialect.</summary>
    public static class Rewriter
    {
        private static readonly Regex Top = new Regex(@"\bSELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
        private static readonly Regex SysColumns = new Regex(
            @"FROM\s+sys\.columns\s+WHERE\s+object_id\s*=\s*OBJECT_ID\('([^']+)'\)\s+AND", RegexOptions.IgnoreCase);
        private static readonly Regex UtcNow = new Regex(@"SYSUTCDATETIME\(\)", RegexOptions.IgnoreCase);

        public static string Statement(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            sql = SysColumns.Replace(sql, "FROM pragma_table_info('$1') WHERE");
            // The replacement gives whole seconds as text, while SYSUTCDATETIME gives a datetime2
            // value with fractions of a second.
            sql = UtcNow.Replace(sql, "strftime('%Y-%m-%d %H:%M:%S', 'now')");
            Match m;
            while ((m = Top.Match(sql)).Success)
            {
                var limit = " LIMIT " + m.Groups[1].Value;
                int end = EndOfQuery(sql, m.Index);
                sql = sql.Substring(0, end) + limit + sql.Substring(end);
                sql = sql.Remove(m.Index, m.Length).Insert(m.Index, "SELECT ");
            }
            return sql;
        }

        /// <summary>Where the query that starts at index ends: its closing parenthesis, or the end of the statement.</summary>
        private static int EndOfQuery(string sql, int index)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = index; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'') quoted = !quoted;
                else if (quoted) continue;
                else if (c == '(') depth++;
                else if (c == ')' && depth-- == 0) return i;
                else if (c == ';' && depth == 0) return i;
            }
            return sql.TrimEnd().Length;
        }

        /// <summary>SQL Server's column types that SQLite does not parse.</summary>
        public static string Schema(string sql)
        {
            sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\(1,\s*1\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\(MAX\)", "", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"^\s*GO\s*$", "", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        }
    }
}
