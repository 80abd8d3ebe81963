/*
 * Runs SQL against one configured connection, using the provider factory that the connection's
 * providerName selects. The calls that take no transaction open their own connection and dispose
 * the connection, command and reader before returning, so callers get back detached results: a
 * loaded DataTable, a scalar or a row count. The overloads that take a transaction borrow
 * trans.Connection and never close it; BeginSQLTrans hands that connection to the caller.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace JALVINO.WMS.Application.Common
{
    /// <summary>
    /// 数据库访问: the connection string "WMS" of the config file, through the DbProviderFactory
    /// its providerName names. Both are read once, before HttpRuntime can swap the config system.
    /// </summary>
    public static class DBHelper
    {
        /// <summary>
        /// Static initialisers run once. If the entry is missing, Setting is null and the first use
        /// of DBHelper fails with a TypeInitializationException.
        /// </summary>
        private static readonly ConnectionStringSettings Setting = ConfigurationManager.ConnectionStrings["WMS"];
        private static readonly DbProviderFactory Factory = DbProviderFactories.GetFactory(Setting.ProviderName);

        private static DbConnection Open()
        {
            DbConnection conn = Factory.CreateConnection();
            conn.ConnectionString = Setting.ConnectionString;
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Sets Transaction on every command because SqlClient rejects a command on a connection
        /// with a pending transaction unless that command carries it. A SqlParameter can belong to
        /// only one command's collection, so each call needs new parameter objects.
        /// </summary>
        private static DbCommand CreateCommand(DbConnection conn, DbTransaction trans, string sql, SqlParameter[] cmdParms)
        {
            DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = trans;
            if (cmdParms != null)
            {
                cmd.Parameters.AddRange(cmdParms);
            }
            return cmd;
        }

        public static DataTable GetData(string sql, params SqlParameter[] cmdParms)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = CreateCommand(conn, null, sql, cmdParms))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                DataTable dt = new DataTable();
                // Load reads every row before the using blocks close the reader and the
                // connection, so the table stays usable after the return.
                dt.Load(reader);
                return dt;
            }
        }

        public static object GetSingle(string sql, params SqlParameter[] cmdParms)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = CreateCommand(conn, null, sql, cmdParms))
            {
                // ExecuteScalar gives the first column of the first row: null when there are no
                // rows, and DBNull when that cell is NULL.
                return cmd.ExecuteScalar();
            }
        }

        public static object GetSingle(string sql, SqlParameter[] cmdParms, DbTransaction trans)
        {
            // The connection stays open here; whoever owns the transaction closes it.
            using (DbCommand cmd = CreateCommand(trans.Connection, trans, sql, cmdParms))
            {
                return cmd.ExecuteScalar();
            }
        }

        public static int ExecuteSql(string sql, params SqlParameter[] cmdParms)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = CreateCommand(conn, null, sql, cmdParms))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static int ExecuteSql(string sql, DbTransaction trans)
        {
            using (DbCommand cmd = CreateCommand(trans.Connection, trans, sql, null))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A transaction on a newly opened connection; the caller commits or rolls it back, and
        /// disposes it and its Connection.
        /// </summary>
        public static DbTransaction BeginSQLTrans()
        {
            // The connection reaches the caller only through trans.Connection. SqlTransaction
            // clears that property after Commit or Rollback, so the caller must keep a reference
            // to the connection before ending the transaction.
            return Open().BeginTransaction();
        }

        /// <summary>
        /// Runs each command in the transaction and returns the summed rows affected.
        /// </summary>
        public static int ExecuteSqlTran(Dictionary<SqlParameter[], string> sqlList, DbTransaction trans)
        {
            int rows = 0;
            // The keys are parameter arrays compared by reference, so each command needs its own
            // array. A command without parameters still needs an array key, because Dictionary
            // rejects a null key.
            foreach (KeyValuePair<SqlParameter[], string> item in sqlList)
            {
                using (DbCommand cmd = CreateCommand(trans.Connection, trans, item.Value, item.Key))
                {
                    // An exception ends the loop after the earlier commands have already run
                    // inside trans; rolling them back is up to the caller.
                    rows += cmd.ExecuteNonQuery();
                }
            }
            // For example, commands that affect 3 rows and 2 rows return 5.
            return rows;
        }
    }
}
