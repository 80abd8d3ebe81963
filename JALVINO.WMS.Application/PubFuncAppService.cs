/*
 * Runs database work for API callers. GetPubFuncData maps a function id to a stored procedure
 * through t_api_func, reads that procedure's input parameters from the SQL Server catalog via
 * GetProcedureInfo, fills each one from the matching JSON property and executes it.
 * InsertPickingItemsFJXT and UpdatePickingItemsFJXT write picking detail rows through
 * pr_fjxt_insert_jh_detail and pr_fjxt_update_jh_detail, each inside one transaction. UpgradeDb
 * runs every *.sql file in a folder through ExecuteSqlFile under a single shared transaction.
 * Failures inside these blocks are caught and reported as an error message or a false result.
 */
using Newtonsoft.Json.Linq;
using JALVINO.WMS.Application.Common;
using JALVINO.WMS.Application.Models;
using JALVINO.WMS.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;

namespace JALVINO.WMS.Application
{
    public class PubFuncAppService
    {
        public DataTable GetPubFuncData(string func, JObject data, out string errorMsg)
        {
            DataTable dt = new DataTable();
            try
            {
                errorMsg = "";
                StringBuilder sbSql = new StringBuilder();
                string funcProcedure = "select func_procedure from t_api_func(nolock) where func_id=@func_id";
                // The function id is bound as a parameter; an empty result means func has no
                // usable mapping, and the method stops before any metadata lookup.
                string procedureName = SIString.TryStr(DBHelper.GetSingle(funcProcedure, new SqlParameter("@func_id", func)));
                if (string.IsNullOrEmpty(procedureName))
                {
                    throw new Exception("获取方法失败,请确认func值是否正确");
                }
                // A procedure name cannot be bound as a SQL parameter, so the looked-up name goes
                // into the statement text; only the values are bound below.
                sbSql.Append($"exec {procedureName} ");
                DataTable procedureInfo = GetProcedureInfo(procedureName);
                // GetProcedureInfo left-joins the parameters, so a procedure with no inputs still
                // returns one row with an empty param_name; zero rows means no procedure of that
                // name exists.
                if (procedureInfo == null || procedureInfo.Rows.Count <= 0)
                {
                    throw new Exception("获取对应存储过程失败");
                }

                StringBuilder sbError = new StringBuilder();
                List<SqlParameter> sqlparams = new List<SqlParameter>();
                foreach (DataRow row in procedureInfo.Rows)
                {
                    // Skips the empty param_name row of a parameterless procedure, which then runs
                    // as just "exec name".
                    if (!string.IsNullOrEmpty(row["param_name"].ToString()))
                    {
                        // Catalog names carry a leading "@"; removing it gives the JSON property
                        // name, e.g. "@branch_no" reads data["branch_no"].
                        string paramName = row["param_name"].ToString().Replace("@", "");
                        // Missing values are collected instead of thrown at once, so one message
                        // lists every absent parameter, one per line. An explicit JSON null is a
                        // null token, not C# null, so it counts as present.
                        if (data[paramName] == null)
                        {
                            sbError.AppendLine($"缺少参数:{paramName}");
                        }
                        else
                        {
                            // Names starting with "tbl_" are treated as table-valued: the JSON
                            // array's elements become a DataTable sent as a Structured parameter
                            // whose TypeName is the table type reported by TYPE_NAME.
                            if (paramName.StartsWith("tbl_"))
                            {
                                var paramValue = data[paramName].ToList().ToDataTable();
                                SqlParameter sqlParameter = new SqlParameter($"@{paramName}", SqlDbType.Structured);
                                sqlParameter.Value = paramValue;
                                sqlParameter.TypeName = row["type_name"].ToString();
                                sqlparams.Add(sqlParameter);
                                sbSql.Append($"@{paramName} = @{paramName},");
                            }
                            else
                            {
                                // Other values are sent as the token's string form, leaving
                                // conversion to the declared parameter type to SQL Server.
                                var paramValue = data[paramName].ToString();
                                sqlparams.Add(new SqlParameter($"@{paramName}", paramValue));
                                sbSql.Append($"@{paramName} = @{paramName},");
                            }
                        }
                    }
                }

                // null here selects the GetData overload that takes no parameters.
                SqlParameter[] parameters = sqlparams.Count > 0 ? sqlparams.ToArray() : null;
                // Checked only after the loop so that every missing parameter is reported
                // together; the parameters built so far are discarded.
                if (!string.IsNullOrEmpty(sbError.ToString()))
                {
                    throw new Exception(sbError.ToString());
                }

                // Drops the comma after the last pair, e.g. "exec pr_x @a = @a,@b = @b," becomes
                // "exec pr_x @a = @a,@b = @b"; with no parameters the text "exec pr_x " has
                // nothing to trim.
                string sql = sbSql.ToString().TrimEnd(',');
                if (parameters == null)
                {
                    dt = DBHelper.GetData(sql);
                }
                else
                {
                    dt = DBHelper.GetData(sql, parameters);
                }
            }
            catch (Exception e)
            {
                // dt keeps the empty table from the start because the assignment from GetData
                // never completed.
                errorMsg = $"执行异常:{e.Message}";
            }
            return dt;
        }

        /// <summary>
        /// 获取存储过程信息
        /// </summary>
        /// <param name="spName"></param>
        /// <returns></returns>
        private DataTable GetProcedureInfo(string spName)
        {
            // Lists a procedure's input parameters from sys.procedures and sys.parameters;
            // is_output = '0' leaves out output parameters, so GetPubFuncData neither requires nor
            // passes them. TYPE_NAME(user_type_id) gives the declared type, which for a
            // table-valued parameter is the table type name needed as TypeName.
            string sql = @"SELECT pr.name AS pr_name
                               ,isnull(params.name, '') param_name
                               ,TYPE_NAME(user_type_id) as [type_name]
                        FROM   sys.procedures pr WITH(NOLOCK)
                               LEFT JOIN sys.parameters params WITH(NOLOCK) ON pr.object_id = params.object_id AND params.is_output = '0'
                        WHERE  pr.type = 'P' AND pr.name = @pr_name";
            SqlParameter[] sqlparams = {
                new SqlParameter("pr_name",spName)
            };
            return DBHelper.GetData(sql, sqlparams);
        }

        public DataTable InsertPickingItemsFJXT(List<PickingVoucherDetail> list, out string errorMsg)
        {
            errorMsg = string.Empty;
            // The second using disposes the transaction's connection when the block ends.
            using (var sqlTran = DBHelper.BeginSQLTrans())
            using (sqlTran.Connection)
            {
                try
                {
                    // With an empty list nothing runs and no commit is issued.
                    if (list != null && list.Count > 0)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            var item = list[i];
                            // Null strings become empty strings and null quantities become 0, so
                            // the procedure never receives DBNull for these inputs.
                            SqlParameter[] parameters =
                            {
                                new SqlParameter("@sheet_no",item.sheet_no ?? string.Empty),
                                new SqlParameter("@voucher_no",item.voucher_no ?? string.Empty),
                                new SqlParameter("@d_branch_no",item.d_branch_no ?? string.Empty),
                                new SqlParameter("@item_no",item.item_no ?? string.Empty),
                                new SqlParameter("@real_qty",item.real_qty ?? 0m),
                                new SqlParameter("@large_qty",item.large_qty ?? 0m)
                                ,new SqlParameter("@org_real_qty",item.org_real_qty ?? 0m)
                                ,new SqlParameter("@branch_no",item.branch_no ?? string.Empty)
                                ,new SqlParameter("@auto_sheettype",item.auto_sheettype ?? string.Empty)
                                ,new SqlParameter("@auto_custno",item.auto_custno ?? string.Empty)
                                ,new SqlParameter("@auto_dbranchno",item.auto_dbranchno ?? string.Empty)
                            };
                            var flowId = DBHelper.GetSingle(@"exec pr_fjxt_insert_jh_detail 
                                                                @sheet_no=@sheet_no,
                                                                @voucher_no=@voucher_no,
                                                                @d_branch_no=@d_branch_no,
                                                                @item_no=@item_no,
                                                                @real_qty=@real_qty,
                                                                @large_qty=@large_qty,
                                                                @org_real_qty=@org_real_qty,
                                                                @branch_no=@branch_no,
                                                                @auto_sheettype=@auto_sheettype,
                                                                @auto_custno=@auto_custno,
                                                                @auto_dbranchno=@auto_dbranchno,
                                                                @ret_flag='1'",
                                                                parameters,
                                                                sqlTran);
                            item.flow_id = SIString.TryDec(flowId);
                        }
                        // Reached only after every row's call returned without throwing.
                        sqlTran.Commit();
                    }
                }
                catch (Exception e)
                {
                    sqlTran.Rollback();
                    errorMsg = $"执行异常:{e.Message}";
                }
            }
            return list.ToDataTable();
        }

        /// <summary>
        /// Sorts each row into an insert or an update call, collects them all, then runs the batch
        /// through DBHelper.ExecuteSqlTran on one transaction. It commits only when that returns a
        /// positive count; otherwise, or on an exception, it rolls back and returns false. A null
        /// or empty list returns true without touching the database.
        /// </summary>
        public bool UpdatePickingItemsFJXT(List<PickingVoucherDetail> list, out string errorMsg)
        {
            bool result = true;
            errorMsg = string.Empty;
            using (var sqlTran = DBHelper.BeginSQLTrans())
            using (sqlTran.Connection)
            {
                try
                {
                    if (list != null && list.Count > 0)
                    {
                        // Each key is a new parameter array, so entries never collide even when
                        // the SQL text is identical; the SQL text is stored as the value.
                        Dictionary<SqlParameter[], string> dic = new Dictionary<SqlParameter[], string>();
                        for (int i = 0; i < list.Count; i++)
                        {
                            var item = list[i];

                            // A row with flow_id 0 and org_real_qty 0 counts as not yet stored and
                            // goes through the insert procedure with @ret_flag='0'. Every other
                            // row becomes an update keyed by flow_id, e.g. flow_id 0 with
                            // org_real_qty 5, or a null org_real_qty, since null == 0 is false.
                            if (item.flow_id == 0 && item.org_real_qty == 0)
                            {
                                SqlParameter[] insertParameters =
                            {
                                new SqlParameter("@sheet_no",item.sheet_no ?? string.Empty),
                                new SqlParameter("@voucher_no",item.voucher_no ?? string.Empty),
                                new SqlParameter("@d_branch_no",item.d_branch_no ?? string.Empty),
                                new SqlParameter("@item_no",item.item_no ?? string.Empty),
                                new SqlParameter("@real_qty",item.real_qty ?? 0m),
                                new SqlParameter("@large_qty",item.large_qty ?? 0m)
                                ,new SqlParameter("@org_real_qty",item.org_real_qty ?? 0m)
                                ,new SqlParameter("@branch_no",item.branch_no ?? string.Empty)
                                ,new SqlParameter("@auto_sheettype",item.auto_sheettype ?? string.Empty)
                                ,new SqlParameter("@auto_custno",item.auto_custno ?? string.Empty)
                                ,new SqlParameter("@auto_dbranchno",item.auto_dbranchno ?? string.Empty)
                            };
                                dic.Add(insertParameters, @"exec pr_fjxt_insert_jh_detail 
                                                                @sheet_no=@sheet_no,
                                                                @voucher_no=@voucher_no,
                                                                @d_branch_no=@d_branch_no,
                                                                @item_no=@item_no,
                                                                @real_qty=@real_qty,
                                                                @large_qty=@large_qty,
                                                                @org_real_qty=@org_real_qty,
                                                                @branch_no=@branch_no,
                                                                @auto_sheettype=@auto_sheettype,
                                                                @auto_custno=@auto_custno,
                                                                @auto_dbranchno=@auto_dbranchno,
                                                                @ret_flag='0'");
                                // Skips the update branch, so each row adds exactly one entry.
                                continue;
                            }

                            // An update passes only flow_id, sheet_no, the two quantities and
                            // item_state; the item's other fields are not sent.
                            SqlParameter[] updateParameters = {
                                new SqlParameter("@flow_id",item.flow_id),
                                new SqlParameter("@sheet_no",item.sheet_no ?? string.Empty),
                                new SqlParameter("@real_qty",item.real_qty ?? 0m),
                                new SqlParameter("@large_qty",item.large_qty ?? 0m),
                                new SqlParameter("@item_state",item.item_state ?? string.Empty),
                            };
                            dic.Add(updateParameters, @"exec pr_fjxt_update_jh_detail 
                                                                @sheet_no=@sheet_no,
    	                                                        @real_qty=@real_qty,
    	                                                        @large_qty=@large_qty,
    	                                                        @item_state=@item_state,
    	                                                        @flow_id=@flow_id");
                        }
                        if (DBHelper.ExecuteSqlTran(dic, sqlTran) > 0)
                        {
                            sqlTran.Commit();
                        }
                        else
                        {
                            sqlTran.Rollback();
                            result = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    result = false;
                    sqlTran.Rollback();
                    errorMsg = $"执行异常:{e.Message}";
                }
            }
            return result;
        }

        /// <summary>
        /// SQL脚本升级
        /// </summary>
        /// <param name="extractPath">脚本文件路径</param>
        /// <returns></returns>
        public bool UpgradeDb(string extractPath)
        {
            // All files share one transaction, so an error in any script also rolls back the files
            // that ran before it. executedFiles gets an entry only after a file runs without
            // throwing, so any exception leaves the count short and the method returns false. A
            // folder with no .sql files returns true.
            DirectoryInfo folder = new DirectoryInfo(extractPath);

            FileInfo[] files = folder.GetFiles("*.sql");

            var executedFiles = new Dictionary<string, string>();

            using (var sqlTran = DBHelper.BeginSQLTrans())
            using (sqlTran.Connection)
            {
                try
                {
                    foreach (FileInfo file in files)
                    {
                        ExecuteSqlFile(file.FullName, sqlTran);
                        executedFiles.Add(file.Name, "ok");
                    }
                    sqlTran.Commit();
                }
                catch (Exception)
                {
                    // The exception, including the file and batch text that ExecuteSqlFile put
                    // into it, is dropped here; callers only see false.
                    sqlTran.Rollback();
                }
            }

            return (files.Length == executedFiles.Count);
        }

        /// <summary>
        /// Splits the script on lines that are only "GO" in any case, because GO is a batch
        /// separator and not T-SQL. Blank lines are dropped, and each batch runs separately in the
        /// upgrade's transaction.
        /// </summary>
        private void ExecuteSqlFile(string sqlFilePath, DbTransaction sqlTran)
        {
            // Declared outside the try so the catch can quote the batch that was being run.
            string sqlText = "";
            try
            {
                // Read with Encoding.Default, so script text is decoded with the platform's
                // default encoding.
                using (StreamReader reader = new StreamReader(sqlFilePath, Encoding.Default))
                {
                    List<string> sqlList = new List<string>();

                    string lineText = "";
                    while ((lineText = reader.ReadLine()) != null)
                    {
                        // Only a line that is exactly "go" after trimming and lowercasing
                        // separates batches; "GO 5" or "go -- note" stays inside the current
                        // batch.
                        if (lineText.Trim().ToLower().Equals("go"))
                        {
                            // Consecutive GO lines produce no empty batch.
                            if (sqlList.Count > 0)
                            {
                                // Kept lines are rejoined with "\n" to form one batch.
                                sqlText = String.Join("\n", sqlList.ToArray());

                                if (CanExecute(sqlText))
                                {
                                    DBHelper.ExecuteSql(sqlText, sqlTran);
                                }
                                sqlList.Clear();
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(lineText.Trim()))
                            {
                                sqlList.Add(lineText);
                            }
                        }
                    }

                    //最后一句
                    if (sqlList.Count > 0)
                    {
                        // Runs the text after the last GO, so a script does not have to end with
                        // GO.
                        sqlText = String.Join("\n", sqlList.ToArray());

                        if (CanExecute(sqlText))
                        {
                            DBHelper.ExecuteSql(sqlText, sqlTran);
                        }
                        sqlList.Clear();
                    }
                }
            }
            catch (Exception e)
            {
                // Caps the quoted batch at 200 characters plus " ..." so that a 500-character
                // batch shows only its first 200. Rethrowing makes UpgradeDb roll back the whole
                // upgrade.
                string shortSql = sqlText.Length > 200 ? (sqlText.Substring(0, 200) + " ...") : sqlText;
                throw new Exception($"数据库升级异常！\n脚本文件:{sqlFilePath} \nSQL语句:{shortSql} \n错误信息:{e.Message}");
            }
        }

        private bool CanExecute(string sql)
        {
            return true;
        }
    }
}
