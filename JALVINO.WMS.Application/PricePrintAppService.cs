/*
 * Serves a price-label printing client. RequestToken checks an app_id and app_key pair against the
 * record that QueryAppInfo loads, then issues a random token and caches it under the client_id.
 * Most other methods follow one pattern: copy request fields into SqlParameters, run one stored
 * procedure through DBHelper, and map the resulting DataTable rows to a DTO list or a single
 * string. Most null string fields are sent as empty strings. The print-job methods work together:
 * QueryAllPrintJobs and QueryTodoPrintJob read jobs, UpdateJobStatus sets a sheet's print_flag,
 * and CreateNewPrintJob calls UpdateJobStatus and GetBranchInfo before it inserts a new job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using JALVINO.WMS.Application.Common;
using JALVINO.WMS.Application.Cache;
using JALVINO.WMS.Application.Models;
using Newtonsoft.Json;
using JALVINO.WMS.Common;

namespace JALVINO.WMS.Application
{
    /// <summary>
    /// 打单机服务实现
    /// </summary>
    public class PricePrintAppService
    {
        /// <summary>
        /// Holds the token cache that RequestToken writes. Each service instance builds its own
        /// Cache object in the constructor.
        /// </summary>
        private ICache _cache;

        public PricePrintAppService()
        {
            _cache = new Cache.Cache();
        }

        /// <summary>
        /// 请求token
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public PricePrintRequestTokenDTO RequestToken(PricePrintRequestTokenRequest request)
        {
            PricePrintRequestTokenDTO response = new PricePrintRequestTokenDTO();

            // All three fields are checked before any database call. So a blank app_id never
            // reaches the default-code fallback in QueryAppInfo.
            if (string.IsNullOrEmpty(request.app_id))
            {
                throw new ArgumentNullException("无效app_id");
            }
            if (string.IsNullOrEmpty(request.app_key))
            {
                throw new ArgumentNullException("无效app_key");
            }
            if (string.IsNullOrEmpty(request.client_id))
            {
                throw new ArgumentNullException("无效client_id");
            }

            #region 解密验证该appid下的key

            // The app_id is looked up as an app_code. The auth_token of the returned record is the
            // stored key to compare against.
            PricePrintQueryAppInfoRequest appInfoRequest = new PricePrintQueryAppInfoRequest
            {
                app_code = request.app_id
            };

            PricePrintAppInfoDTO info = QueryAppInfo(appInfoRequest);
            // No matching row gives null from FirstOrDefault in QueryAppInfo. A row whose
            // auth_token is empty is rejected in the same way.
            if (info == null || string.IsNullOrEmpty(info.auth_token))
            {
                throw new ArgumentException("无法找到与app_id相匹配的记录");
            }

            // The stored auth_token and the supplied app_key both go through SIConverter.Decrypt.
            // Only the outputs are compared, with string.Equals, which is ordinal and
            // case-sensitive. So the match is on the decrypted texts, not on the values as stored
            // or sent.
            var storedKey = SIConverter.Decrypt(info.auth_token);
            var suppliedKey = SIConverter.Decrypt(request.app_key);
            if (!storedKey.Equals(suppliedKey))
            {
                throw new ArgumentException("所提供的app_key不匹配");
            }

            #endregion

            #region 生成token

            // The token bytes are, in order: 8 bytes of the UTC time from ToBinary, the ASCII
            // bytes of client_id, then 32 random bytes. For client_id "ab" that is 8 + 2 + 32 = 42
            // bytes, which Base64 encodes to 56 characters. The random tail makes two tokens for
            // the same client and instant differ.
            byte[] byteTime = BitConverter.GetBytes(DateTime.UtcNow.ToBinary());
            byte[] clientIdBytes = Encoding.ASCII.GetBytes(request.client_id);
            byte[] randomBytes = new byte[32];
            // RNGCryptoServiceProvider fills the 32-byte buffer from a cryptographic random source
            // and is disposed straight after.
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(randomBytes);
            }
            var token = Convert.ToBase64String(byteTime.Concat(clientIdBytes).Concat(randomBytes).ToArray());


            response.token = token;

            // Removing before adding keeps one entry per client_id. Each new request replaces any
            // token cached earlier under that id.
            _cache.Remove(request.client_id);
            _cache.Add(request.client_id, response.token);

            #endregion

            return response;
        }

        /// <summary>
        /// 查询应用端资料
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public PricePrintAppInfoDTO QueryAppInfo(PricePrintQueryAppInfoRequest request)
        {
            string cmdText = "exec pr_fjxt_p_query_appinfo @app_code=@app_code";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            // A null request or an empty app_code falls back to the fixed code
            // "JalvinoLabelPrint". Because of this, a lookup always runs with some code.
            sqlparams.Add(new SqlParameter("@app_code", request != null && !string.IsNullOrEmpty(request.app_code) ? request.app_code : "JalvinoLabelPrint"));

            // Only the first row of the procedure's result is mapped to PricePrintAppInfoDTO. When
            // no row comes back, the result is null.
            return DBHelper.GetData(cmdText, sqlparams.ToArray()).ToList<PricePrintAppInfoDTO>().FirstOrDefault();
        }

        /// <summary>
        /// 查询参数设定
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public List<PricePrintQuerySettingsDTO> QuerySettings(PricePrintQuerySettingsRequest request, ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_p_query_settings @branch_no=@branch_no,@sys_var_id=@sys_var_id";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            // A null branch_no or sys_var_id is sent as an empty string rather than DBNull.
            sqlparams.Add(new SqlParameter("@branch_no", request.branch_no ?? string.Empty));
            sqlparams.Add(new SqlParameter("@sys_var_id", request.sys_var_id ?? string.Empty));
            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQuerySettingsDTO>();

            return list;
        }

        /// <summary>
        /// 更新设定
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public void UpdateSetting(PricePrintUpdateSettingRequest request, ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_set_sys_var_value @sys_var_id=@sys_var_id,@sys_var_value=@sys_var_value";

            SqlParameter[] sqlparams = new SqlParameter[]{
                    new SqlParameter("@sys_var_id", request.sys_var_id ?? string.Empty),
                    new SqlParameter("@sys_var_value", request.sys_var_value ?? string.Empty) };

            // The affected-row count from ExecuteSql is discarded here. UpdateJobStatus, by
            // contrast, turns that count into a bool.
            DBHelper.ExecuteSql(strsql, sqlparams);
        }

        /// <summary>
        /// 查询门店
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public List<PricePrintQueryBranchsDTO> QueryBranchs(PricePrintQueryBranchsRequest request, ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_p_query_branchs @branch_no=@branch_no,@branch_clsno=@branch_clsno";
            List<SqlParameter> sqlparams = new List<SqlParameter>();
            // Both filters become empty strings when null.
            sqlparams.Add(new SqlParameter("@branch_no", request.branch_no ?? string.Empty));
            sqlparams.Add(new SqlParameter("@branch_clsno", request.branch_clsno ?? string.Empty));
            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQueryBranchsDTO>();
            return list;
        }

        /// <summary>
        /// 查询供应商客戶
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<PricePrintQuerySupcustsDTO> QuerySupcusts(PricePrintQuerySupcustsRequest request, ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_p_query_supcusts @supcust_flag=@supcust_flag";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            // Only supcust_flag is passed, and a null flag becomes an empty string.
            sqlparams.Add(new SqlParameter("@supcust_flag", request.supcust_flag ?? string.Empty));
            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQuerySupcustsDTO>();

            return list;
        }

        /// <summary>
        /// 查询商品售价
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<PricePrintQueryPlanPriceDTO> QueryPlanPrice(PricePrintQueryPlanPriceRequest request, ref StringBuilder message)
        {
            List<SqlParameter> sqlparams = new List<SqlParameter>();
            // These are the same three parameters that QueryPlanDateRange builds. The price query
            // and the date-range query therefore get the same branch, date and item filters.
            sqlparams.Add(new SqlParameter("@branch_no", request.branch_no ?? string.Empty));
            sqlparams.Add(new SqlParameter("@usedate", request.use_date ?? string.Empty));
            // item_no is joined into one comma-separated string. For example, ["A1","B2"] becomes
            // "A1,B2"; a null item_no becomes "".
            sqlparams.Add(new SqlParameter("@item_nos", string.Join(",", request.item_no ?? new List<string>())));
            string strsql = "exec pr_fjxt_p_query_plan_price @branch_no=@branch_no,@usedate=@usedate,@item_nos=@item_nos";

            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQueryPlanPriceDTO>();

            return list;
        }

        /// <summary>
        /// 查询生效日期范围
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<PricePrintQueryPlanDateRangeDTO> QueryPlanDateRange(PricePrintQueryPlanPriceRequest request, ref StringBuilder message)
        {
            List<SqlParameter> sqlparams = new List<SqlParameter>();
            sqlparams.Add(new SqlParameter("@branch_no", request.branch_no ?? string.Empty));
            sqlparams.Add(new SqlParameter("@usedate", request.use_date ?? string.Empty));
            // Same comma-joined item list as in QueryPlanPrice.
            sqlparams.Add(new SqlParameter("@item_nos", string.Join(",", request.item_no ?? new List<string>())));
            string strsql = "exec pr_fjxt_p_query_plan_date_range @branch_no=@branch_no,@usedate=@usedate,@item_nos=@item_nos";

            // Runs the same filter set as QueryPlanPrice but maps the rows to date-range DTOs
            // instead of prices.
            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQueryPlanDateRangeDTO>();

            return list;
        }

        /// <summary>
        /// 查询单据
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<PricePrintQuerySheetMastersDTO> QuerySheetMasters(PricePrintQuerySheetMastersRequest request, ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_p_query_sheet_master @trans=@trans,@is_approved=@is_approved,@sheet_no=@sheet_no,@operarea=@operarea,@branch_no=@branch_no,@begin_date=@begin_date,@end_date=@end_date";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            // trans is sent as its integer value. is_approved is a bool, so it is always "1" or
            // "0". Each null string filter below becomes an empty string.
            sqlparams.Add(new SqlParameter("@trans", (int)request.trans));
            sqlparams.Add(new SqlParameter("@is_approved", request.is_approved ? "1" : "0"));
            sqlparams.Add(new SqlParameter("@sheet_no", request.sheet_no ?? string.Empty));
            sqlparams.Add(new SqlParameter("@operarea", request.oper_area ?? string.Empty));
            sqlparams.Add(new SqlParameter("@branch_no", request.branch_no ?? string.Empty));
            // begin_date and end_date pass through as strings; this method does not parse or check
            // their format.
            sqlparams.Add(new SqlParameter("@begin_date", request.begin_date ?? string.Empty));
            sqlparams.Add(new SqlParameter("@end_date", request.end_date ?? string.Empty));


            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQuerySheetMastersDTO>();

            return list;
        }

        /// <summary>
        /// 查询单据单身
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<PricePrintQuerySheetDetailsDTO> QuerySheetDetails(PricePrintQuerySheetDetailsRequest request, ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_p_query_sheet_details @trans=@trans,@is_eliminate=@is_eliminate,@sheet_no=@sheet_no,@branch_no=@branch_no";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            sqlparams.Add(new SqlParameter("@trans", (int)request.trans));
            // is_eliminate is a plain bool here, so it is always "1" or "0".
            sqlparams.Add(new SqlParameter("@is_eliminate", request.is_eliminate ? "1" : "0"));
            sqlparams.Add(new SqlParameter("@sheet_no", request.sheet_no ?? string.Empty));
            sqlparams.Add(new SqlParameter("@branch_no", request.branch_no ?? string.Empty));

            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQuerySheetDetailsDTO>();

            return list;
        }

        /// <summary>
        /// 依商品编码查询商品
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<PricePrintQueryItemByItemNoDTO> QueryItemByItemNo(PricePrintQueryItemByItemNoRequest request, ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_p_query_item_by_itemno @is_eliminate=@is_eliminate,@use_date=@use_date,@branch_no=@branch_no,@item_no=@item_no";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            // This nullable is_eliminate maps both null and false to "0"; only true gives "1". In
            // QueryItems, by contrast, null becomes an empty string.
            sqlparams.Add(new SqlParameter("@is_eliminate", request.is_eliminate.HasValue && request.is_eliminate.Value ? "1" : "0"));
            sqlparams.Add(new SqlParameter("@use_date", request.use_date ?? string.Empty));
            sqlparams.Add(new SqlParameter("@branch_no", request.branch_no ?? string.Empty));
            sqlparams.Add(new SqlParameter("@item_no", request.item_no ?? string.Empty));

            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQueryItemByItemNoDTO>();

            return list;
        }

        /// <summary>
        /// 依商品条码查询商品
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<PricePrintQueryItemByBarcodeDTO> QueryItemByBarcode(PricePrintQueryItemByBarcodeRequest request, ref StringBuilder message)
        {
            // The procedure's @item_no argument is bound to the @item_barcode parameter, so the
            // barcode is what the procedure receives as item_no.
            string strsql = "exec pr_fjxt_p_query_item_by_barcode @is_eliminate=@is_eliminate,@use_date=@use_date,@branch_no=@branch_no,@item_no=@item_barcode";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            sqlparams.Add(new SqlParameter("@is_eliminate", request.is_eliminate.HasValue && request.is_eliminate.Value ? "1" : "0"));
            sqlparams.Add(new SqlParameter("@use_date", request.use_date ?? string.Empty));
            sqlparams.Add(new SqlParameter("@branch_no", request.branch_no ?? string.Empty));
            sqlparams.Add(new SqlParameter("@item_barcode", request.item_barcode ?? string.Empty));

            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQueryItemByBarcodeDTO>();

            return list;
        }

        /// <summary>
        /// 查询新品可提前打印的商品
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public List<PricePrintQueryNewItemsDTO> QueryNewItems(PricePrintQueryNewItemsRequest request, ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_p_query_new_items @oper_date=@oper_date,@branch_no=@branch_no";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            // oper_date is passed as given, or as an empty string when null.
            sqlparams.Add(new SqlParameter("@oper_date", request.oper_date ?? string.Empty));
            sqlparams.Add(new SqlParameter("@branch_no", request.branch_no ?? string.Empty));

            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQueryNewItemsDTO>();

            return list;
        }

        /// <summary>
        /// 查询商品编号
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public string QueryItemNo(PricePrintQueryItemNoRequest request, ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_p_query_itemno @keyword=@keyword";

            // GetSingle returns one scalar value, and TryStr turns it into the returned string.
            var result = DBHelper.GetSingle(strsql, new SqlParameter("@keyWord", request.keyword ?? string.Empty));

            return result.TryStr();
        }

        /// <summary>
        /// 查询商品
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<PricePrintQueryItemsDTO> QueryItems(PricePrintQueryItemsRequest request, ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_p_query_items @is_eliminate=@is_eliminate,@itemclsno=@itemclsno,@main_supcust=@main_supcust,@item_brand=@item_brand,@branch_no=@branch_no,@branch_no_like=@branch_no_like,@keyword=@keyword";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            // This is a three-way mapping: null gives "", true gives "1", false gives "0". For
            // example, is_eliminate = false sends "0", while leaving it unset sends "".
            sqlparams.Add(new SqlParameter("@is_eliminate", request.is_eliminate.HasValue ? (request.is_eliminate.Value ? "1" : "0") : string.Empty));
            // These values get a trailing "%" by string concatenation rather than ??. item_clsno
            // "01" becomes "01%". A null value becomes just "%", because concatenating null yields
            // an empty string. item_brand follows the same rule.
            sqlparams.Add(new SqlParameter("@itemclsno", request.item_clsno + "%"));
            sqlparams.Add(new SqlParameter("@main_supcust", request.main_supcust ?? string.Empty));
            sqlparams.Add(new SqlParameter("@item_brand", request.item_brand + "%"));
            // branch_no is sent twice: as-is in @branch_no and with a "%" suffix in
            // @branch_no_like. For example, "B1" gives "B1" and "B1%"; a null branch_no gives ""
            // and "%".
            sqlparams.Add(new SqlParameter("@branch_no", request.branch_no ?? string.Empty));
            sqlparams.Add(new SqlParameter("@branch_no_like", request.branch_no + "%"));
            sqlparams.Add(new SqlParameter("@keyword", request.keyword ?? string.Empty));
            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQueryItemsDTO>();

            return list;
        }

        /// <summary>
        /// 查询商品类别
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<PricePrintQueryItemClsDTO> QueryItemCls(PricePrintQueryItemClsRequest request, ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_p_query_item_cls @item_clsno=@item_clsno";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            // A null item_clsno is sent as an empty string.
            sqlparams.Add(new SqlParameter("@item_clsno", request.item_clsno ?? string.Empty));
            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQueryItemClsDTO>();

            return list;
        }

        /// <summary>
        /// 查询商品品牌
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<PricePrintQueryItemBrandsDTO> QueryItemBrands(PricePrintQueryItemBrandsRequest request, ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_p_query_item_brands @item_brand=@item_brand";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            // A null item_brand is sent as an empty string.
            sqlparams.Add(new SqlParameter("@item_brand", request.item_brand ?? string.Empty));
            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQueryItemBrandsDTO>();

            return list;
        }

        /// <summary>
        /// 查询条码
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<PricePrintQueryItemBarcodeDTO> QueryItemBarcode(PricePrintQueryItemBarcodeRequest request, ref StringBuilder message)
        {
            // The command text depends on which key is set. Each branch adds its own parameter and
            // sends the other procedure argument as a literal empty string.
            var strsql = string.Empty;
            List<SqlParameter> sqlparams = new List<SqlParameter>();
            if (!string.IsNullOrEmpty(request.item_barcode))
            {
                strsql = "exec pr_fjxt_p_query_item_barcode @item_no='',@item_barcode=@item_barcode";
                sqlparams.Add(new SqlParameter("@item_barcode", request.item_barcode ?? string.Empty));
            }

            // This check runs after the item_barcode one. When both keys are set, this command
            // text replaces the barcode one and the lookup goes by item_no.
            if (!string.IsNullOrEmpty(request.item_no))
            {
                strsql = "exec pr_fjxt_p_query_item_barcode @item_no=@item_no,@item_barcode=''";
                sqlparams.Add(new SqlParameter("@item_no", request.item_no ?? string.Empty));
            }

            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<PricePrintQueryItemBarcodeDTO>();

            return list;
        }

        /// <summary>
        /// 查询条码类型
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<PricePrintBasecodeTypesDTO> QueryBasecodeTypes(ref StringBuilder message)
        {
            string strsql = "exec pr_fjxt_p_query_basecode_types";
            // Takes no filters, so the procedure is called with no parameters.
            DataTable dt = DBHelper.GetData(strsql);
            var list = dt.ToList<PricePrintBasecodeTypesDTO>();
            return list;
        }

        /// <summary>
        /// 查询全部col_cmd
        /// </summary>
        /// <returns></returns>
        public List<AutoPrintDTO> QueryAllPrintJobs()
        {

            // Reads every print job row without a filter; QueryTodoPrintJob is the date-limited
            // variant.
            string strsql = "exec pr_fjxt_p_query_all_print_jobs";

            DataTable dt = DBHelper.GetData(strsql);
            var list = dt.ToList<AutoPrintDTO>();


            return list;

        }

        /// <summary>
        /// 查询3天内todo
        /// </summary>
        /// <returns></returns>
        public List<AutoPrintDTO> QueryTodoPrintJob()
        {

            string strsql = "exec pr_fjxt_p_query_todo_print_job @create_date=@create_date";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            // The cutoff is local time minus two days, formatted as "yyyy-MM-dd HH:mm:ss". A call
            // at 10:30:00 sends 10:30:00 two calendar days earlier.
            sqlparams.Add(new SqlParameter("@create_date", DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss")));

            DataTable dt = DBHelper.GetData(strsql, sqlparams.ToArray());
            var list = dt.ToList<AutoPrintDTO>();

            return list;
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public bool UpdateJobStatus(string sheetNo, string flag)
        {
            string strsql = "exec pr_fjxt_p_update_job_status @print_flag=@print_flag,@create_date=@create_date,@oper_date=@oper_date,@sheet_no=@sheet_no";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            sqlparams.Add(new SqlParameter("@print_flag", flag ?? string.Empty));
            // @create_date and @oper_date are both stamped with the current local time as text.
            sqlparams.Add(new SqlParameter("@create_date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            sqlparams.Add(new SqlParameter("@oper_date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            sqlparams.Add(new SqlParameter("@sheet_no", sheetNo ?? string.Empty));
            int rows = DBHelper.ExecuteSql(strsql, sqlparams.ToArray());
            // Success means ExecuteSql reported at least one affected row. CreateNewPrintJob uses
            // this result to choose between keeping an updated job and inserting a new one.
            return rows > 0;
        }

        /// <summary>
        /// 重印查询门店
        /// </summary>
        /// <param name="sheet_no"></param>
        /// <returns></returns>
        public string GetBranchInfo(string sheet_no)
        {
            string strsql = "exec pr_fjxt_p_get_branch_info @sheet_no=@sheet_no";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            sqlparams.Add(new SqlParameter("@sheet_no", sheet_no ?? string.Empty));

            // The procedure's single scalar value goes through TryStr. CreateNewPrintJob stores
            // the result as the new job's branch_no.
            string result = DBHelper.GetSingle(strsql, sqlparams.ToArray()).TryStr();
            return result;
        }

        /// <summary>
        /// 创建新的打印工作
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool CreateNewPrintJob(AutoPrintDTO dto)
        {
            //先把之前的给置为0
            UpdateJobStatus(dto.sheet_no, "0");
            //执行更新操作
            if (UpdateJobStatus(dto.sheet_no, dto.print_flag))
            {
                // Reached when setting the requested flag touched a row, and then no insert
                // follows. The reset to "0" just before runs on every call, and its result is
                // ignored.
                return true;
            }

            // Runs only when the flag update affected no rows. The branch looked up from the sheet
            // number overwrites the dto's own branch_no, so the caller's object is changed.
            dto.branch_no = GetBranchInfo(dto.sheet_no);

            // No print_flag is passed to the insert. The new job gets the sheet, trans and branch
            // numbers plus two local-time stamps.
            string strsql = "exec pr_fjxt_p_create_new_print_job @sheet_no=@sheet_no,@trans_no=@trans_no,@branch_no=@branch_no,@create_date=@create_date,@oper_date=@oper_date";

            List<SqlParameter> sqlparams = new List<SqlParameter>();
            sqlparams.Add(new SqlParameter("@sheet_no", dto.sheet_no ?? string.Empty));
            sqlparams.Add(new SqlParameter("@trans_no", dto.trans_no ?? string.Empty));
            sqlparams.Add(new SqlParameter("@branch_no", dto.branch_no ?? string.Empty));
            sqlparams.Add(new SqlParameter("@create_date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            sqlparams.Add(new SqlParameter("@oper_date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));

            int rows = DBHelper.ExecuteSql(strsql, sqlparams.ToArray());
            // Returns true only when the insert affected at least one row.
            return rows > 0;

        }





    }
}
