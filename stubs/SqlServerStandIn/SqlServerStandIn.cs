// Stand-in for SQL Server: an ADO.NET provider (invariant name "SqlServerStandIn") over SQLite
// through Mono.Data.Sqlite, on the database file its connection string names. It keeps stored
// procedures in its own catalog (read back as sys.procedures and sys.parameters), runs
// "exec name @p=..." with the kept body, and reads the T-SQL that the project sends. Run as a
// program, it loads .sql files (batches split by GO lines) into a database file.
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// CommandTimeout and CommandType below are stored but never read. A command never times out.
    /// CommandType.StoredProcedure does not run CommandText as a procedure name, as SqlCommand
    /// does; only text that starts with EXEC reaches a kept procedure.
    /// </summary>
    public sealed class SqlServerStandInFactory : DbProviderFactory
    {
        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        static SqlServerStandInFactory()
        {
            SqliteFunction.RegisterFunction(typeof(Concat));
        }

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        /// <summary>usage: SqlServerStandIn.exe database-file folder-of-sql-files</summary>
        public static int Main(string[] args)
        {
            using (var conn = Instance.CreateConnection())
            {
                conn.ConnectionString = "Data Source=" + args[0];
                conn.Open();
                foreach (var file in Directory.GetFiles(args[1], "*.sql").OrderBy(f => f))
                {
                    foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim().Length > 0))
                    {
                        var cmd = conn.CreateCommand();
                        cmd.CommandText = batch;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            return 0;
        }
    }

    /// <summary>SQL Server's CONCAT: NULL arguments count as empty text.</summary>
    [SqliteFunction(Name = "CONCAT", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class Concat : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return string.Concat(args.Where(a => a != DBNull.Value));
        }
    }

    public class StandInConnection : DbConnection
    {
        internal readonly SqliteConnection Sqlite = new SqliteConnection();

        public override string ConnectionString
        {
            get { return Sqlite.ConnectionString; }
            set { Sqlite.ConnectionString = value; }
        }

        public override string Database { get { return Sqlite.Database; } }
        public override string DataSource { get { return Sqlite.DataSource; } }
        public override string ServerVersion { get { return Sqlite.ServerVersion; } }
        public override ConnectionState State { get { return Sqlite.State; } }

        public override void ChangeDatabase(string databaseName)
        {
            Sqlite.ChangeDatabase(databaseName);
        }

        public override void Close()
        {
            Sqlite.Close();
        }

        public override void Open()
        {
            Sqlite.Open();
            new SqliteCommand(@"CREATE TABLE IF NOT EXISTS sys_procedures(object_id INTEGER PRIMARY KEY, name TEXT UNIQUE COLLATE NOCASE, type TEXT, definition TEXT);
                CREATE TABLE IF NOT EXISTS sys_parameters(object_id INTEGER, parameter_id INTEGER, name TEXT, user_type_id INTEGER, is_output INTEGER);
                CREATE TABLE IF NOT EXISTS sys_types(type_id INTEGER PRIMARY KEY, name TEXT UNIQUE COLLATE NOCASE);", Sqlite).ExecuteNonQuery();
        }

        /// <summary>Deferred, as on SQL Server: no lock until the transaction first writes.</summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // The isolation level passed in is ignored: every transaction opens at ReadCommitted
            // on SQLite, unlike SqlConnection.BeginTransaction, which starts at the level
            // requested.
            return new StandInTransaction { Owner = this, Inner = Sqlite.BeginTransaction(IsolationLevel.ReadCommitted) };
        }

        protected override DbCommand CreateDbCommand()
        {
            return new StandInCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Sqlite.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class StandInTransaction : DbTransaction
    {
        internal StandInConnection Owner;
        internal SqliteTransaction Inner;

        protected override DbConnection DbConnection { get { return Owner; } }
        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }

        public override void Commit()
        {
            Inner.Commit();
        }

        public override void Rollback()
        {
            Inner.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Takes the SqlParameter objects it is given, as SqlCommand does.
    /// </summary>
    public class StandInCommand : DbCommand
    {
        private static readonly RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private readonly SqlParameterCollection _parameters = new SqlCommand().Parameters;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return _parameters; } }
        protected override DbTransaction DbTransaction { get; set; }

        /// <summary>
        /// Does nothing here, whereas SqlCommand.Cancel tries to stop a command that is running.
        /// </summary>
        public override void Cancel()
        {
        }

        /// <summary>
        /// Does nothing here, whereas SqlCommand.Prepare prepares the command on the server.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ToSqlite().ExecuteReader(behavior);
        }

        public override object ExecuteScalar()
        {
            return ToSqlite().ExecuteScalar();
        }

        public override int ExecuteNonQuery()
        {
            return ToSqlite().ExecuteNonQuery();
        }

        /// <summary>
        /// The SQLite command that does what this T-SQL asks: keeps a procedure or table type in
        /// the catalog, runs a kept procedure, or runs the statement itself.
        /// </summary>
        private SqliteCommand ToSqlite()
        {
            if (string.IsNullOrWhiteSpace(CommandText))
            {
                throw new InvalidOperationException("CommandText property has not been initialized");
            }
            var conn = ((StandInConnection)Connection).Sqlite;
            var cmd = new SqliteCommand(conn) { Transaction = DbTransaction == null ? null : ((StandInTransaction)DbTransaction).Inner };
            Match m;
            if ((m = Regex.Match(CommandText, @"^\s*CREATE\s+TYPE\s+(?:dbo\.)?(\w+)\s+AS\s+TABLE\b", Options)).Success)
            {
                cmd.CommandText = "INSERT INTO sys_types(name) VALUES(@name)";
                cmd.Parameters.AddWithValue("@name", m.Groups[1].Value);
            }
            else if ((m = Regex.Match(CommandText, @"^\s*CREATE\s+PROC(?:EDURE)?\s+(?:dbo\.)?(\w+)(.*?)\bAS\b(.*)$", Options)).Success)
            {
                cmd.CommandText = "INSERT INTO sys_procedures(name, type, definition) VALUES(@name, 'P', @definition)";
                cmd.Parameters.AddWithValue("@name", m.Groups[1].Value);
                cmd.Parameters.AddWithValue("@definition", m.Groups[3].Value);
                int i = 0;
                foreach (Match p in Regex.Matches(m.Groups[2].Value, @"@(\w+)\s+(\w+)(?:\s*\([^)]*\))?(?:\s+READONLY)?(\s+OUT(?:PUT)?\b)?", Options))
                {
                    cmd.CommandText += string.Format(@";INSERT OR IGNORE INTO sys_types(name) VALUES(@t{0});
                        INSERT INTO sys_parameters SELECT (SELECT object_id FROM sys_procedures WHERE name = @name), {0}, @p{0}, (SELECT type_id FROM sys_types WHERE name = @t{0}), {1}", ++i, p.Groups[3].Success ? 1 : 0);
                    cmd.Parameters.AddWithValue("@p" + i, "@" + p.Groups[1].Value);
                    cmd.Parameters.AddWithValue("@t" + i, p.Groups[2].Value);
                }
            }
            else if ((m = Regex.Match(CommandText, @"^\s*EXEC(?:UTE)?\s+(?:dbo\.)?(\w+)(.*)$", Options)).Success)
            {
                var lookup = new SqliteCommand("SELECT object_id, definition FROM sys_procedures WHERE name = @name", conn) { Transaction = cmd.Transaction };
                lookup.Parameters.AddWithValue("@name", m.Groups[1].Value);
                var proc = new DataTable();
                proc.Load(lookup.ExecuteReader());
                if (proc.Rows.Count == 0)
                {
                    throw new InvalidOperationException("Could not find stored procedure '" + m.Groups[1].Value + "'.");
                }
                var args = Regex.Matches(m.Groups[2].Value, @"@(\w+)\s*=\s*('(?:[^']|'')*'|@\w+|[^,\s]+)", Options).Cast<Match>()
                    .ToDictionary(a => "@" + a.Groups[1].Value, a => a.Groups[2].Value, StringComparer.OrdinalIgnoreCase);
                var body = proc.Rows[0]["definition"].ToString();
                lookup.CommandText = "SELECT name FROM sys_parameters WHERE object_id = @id ORDER BY parameter_id";
                lookup.Parameters.AddWithValue("@id", proc.Rows[0]["object_id"]);
                var names = new DataTable();
                names.Load(lookup.ExecuteReader());
                // Every stored parameter must be named as @name=value in the EXEC text. SQL Server
                // also takes positional arguments and lets a parameter with a default be left out;
                // this stub refuses both. OUTPUT values are never copied back into the caller's
                // SqlParameter objects.
                foreach (DataRow row in names.Rows)
                {
                    var name = row["name"].ToString();
                    string arg;
                    if (!args.TryGetValue(name, out arg))
                    {
                        throw new InvalidOperationException("Procedure or function '" + m.Groups[1].Value + "' expects parameter '" + name + "', which was not supplied.");
                    }
                    var value = arg.StartsWith("@") ? ValueOf(arg) : arg.StartsWith("'") ? arg.Substring(1, arg.Length - 2).Replace("''", "'") : arg;
                    var table = value as DataTable;
                    if (table != null)
                    {
                        body = Regex.Replace(body, name + @"\b", "\"" + name + "\"", RegexOptions.IgnoreCase);
                        LoadTable(conn, cmd.Transaction, name, table);
                    }
                    cmd.Parameters.AddWithValue(name, value);
                }
                cmd.CommandText = Translate(body);
            }
            else
            {
                cmd.CommandText = Translate(CommandText);
                foreach (SqlParameter p in _parameters)
                {
                    cmd.Parameters.AddWithValue(p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName, Supplied(p));
                }
            }
            return cmd;
        }

        private object ValueOf(string reference)
        {
            var p = _parameters.Cast<SqlParameter>().FirstOrDefault(x => string.Equals(x.ParameterName.TrimStart('@'), reference.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
            if (p == null)
            {
                throw new InvalidOperationException("Must declare the scalar variable \"" + reference + "\".");
            }
            return Supplied(p);
        }

        /// <summary>As SqlClient: a parameter whose Value is null is not sent; DBNull.Value sends NULL.</summary>
        private static object Supplied(SqlParameter p)
        {
            if (p.Value == null)
            {
                throw new InvalidOperationException("The parameterized query expects the parameter '" + p.ParameterName + "', which was not supplied.");
            }
            return p.Value;
        }

        /// <summary>A table-valued parameter, readable in the body under its name.</summary>
        private static void LoadTable(SqliteConnection conn, SqliteTransaction transaction, string name, DataTable table)
        {
            var columns = table.Columns.Cast<DataColumn>().Select(c => "[" + c.ColumnName + "]").ToArray();
            var cmd = new SqliteCommand(string.Format("DROP TABLE IF EXISTS temp.\"{0}\"; CREATE TEMP TABLE \"{0}\"({1})", name, string.Join(",", columns)), conn) { Transaction = transaction };
            cmd.ExecuteNonQuery();
            cmd.CommandText = string.Format("INSERT INTO \"{0}\" VALUES({1})", name, string.Join(",", columns.Select((c, i) => "@c" + i)));
            foreach (DataRow row in table.Rows)
            {
                cmd.Parameters.Clear();
                for (int i = 0; i < columns.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@c" + i, row[i]);
                }
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>The T-SQL that SQLite reads otherwise.</summary>
        private static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"(WITH\s*)?\(\s*NOLOCK\s*\)", "", Options);
            sql = Regex.Replace(sql, @"\bsys\.(\w+)", "sys_$1", Options);
            sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "INTEGER", Options);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "ifnull(", Options);
            sql = Regex.Replace(sql, @"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", Options);
            return Regex.Replace(sql, @"\bTYPE_NAME\s*\(", "(SELECT name FROM sys_types WHERE type_id = ", Options);
        }
    }
}
