/*
 * Exposes HTTP endpoints that read fields from a JSON body, pass them to one shared
 * PricePrintAppService instance, and wrap the result in a response envelope. Most query actions
 * hand the service a StringBuilder by ref. Any text left in it turns the reply into a failure
 * carrying that message, while data is still returned. The print-job actions check their required
 * fields themselves before calling the service. ExportPdf runs wkhtmltopdf against a preview page
 * of this same site and returns the resulting PDF bytes as Base64.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;

namespace JALVINO.WMS.WebApi
{
    /// <summary>
    /// 电子标签打印控制器
    /// </summary>
    public class PricePrintController : ApiController
    {
        /// <summary>
        /// 电子标签打印业务层对象  
        /// </summary>
        private JALVINO.WMS.Application.PricePrintAppService _appService = new JALVINO.WMS.Application.PricePrintAppService();

        /// <summary>
        /// 请求Token
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryOneResponseDTO<JALVINO.WMS.Application.Models.PricePrintRequestTokenDTO> RequestToken([FromBody]JObject data)
        {
            // Only data is assigned below, so success and message keep whatever the DTO starts
            // with; this action has no path that marks the reply as failed.
            var response = new JALVINO.WMS.Application.Models.QueryOneResponseDTO<JALVINO.WMS.Application.Models.PricePrintRequestTokenDTO>();

            var request = new JALVINO.WMS.Application.Models.PricePrintRequestTokenRequest();

            // A missing or empty body leaves every request property at its default, and the
            // service is still called with that empty request.
            if (data != null)
            {
                // Each key is copied only when present, so an absent key leaves the property null.
                // An explicit JSON null is a non-null JToken, so it passes this check and converts
                // to a null string.
                if (data["app_id"] != null)
                {
                    request.app_id = data["app_id"].ToObject<string>();
                }
                if (data["app_key"] != null)
                {
                    request.app_key = data["app_key"].ToObject<string>();
                }
                if (data["client_id"] != null)
                {
                    request.client_id = data["client_id"].ToObject<string>();
                }
            }

            // RequestToken takes no message builder, so any problem in the service reaches the
            // client only through the returned data or an exception.
            var rst = _appService.RequestToken(request);

            response.data = rst;

            return response;
        }

        /// <summary>
        /// 查询应用程序信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public JALVINO.WMS.Application.Models.QueryOneResponseDTO<JALVINO.WMS.Application.Models.PricePrintAppInfoDTO> QueryAppInfo([FromBody]JObject data)
        {
            // This action has no verb attribute, so ASP.NET Web API's default rules decide which
            // HTTP method reaches it. Its body handling matches RequestToken: one optional key and
            // no message builder.
            var response = new JALVINO.WMS.Application.Models.QueryOneResponseDTO<JALVINO.WMS.Application.Models.PricePrintAppInfoDTO>();

            var request = new JALVINO.WMS.Application.Models.PricePrintQueryAppInfoRequest();

            if (data != null)
            {
                if (data["app_code"] != null)
                {
                    request.app_code = data["app_code"].ToObject<string>();
                }
            }

            var rst = _appService.QueryAppInfo(request);

            response.data = rst;

            return response;
        }

        /// <summary>
        /// 查询设置参数列表
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQuerySettingsDTO> QuerySettings([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQuerySettingsDTO>();

            // The service appends any error text here. An empty builder after the call is the only
            // signal of success this action uses.
            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQuerySettingsRequest();

            // branch_no and sys_var_id are both optional filters; absent keys reach the service as
            // null.
            if (data != null)
            {
                if (data["branch_no"] != null)
                {
                    request.branch_no = data["branch_no"].ToObject<string>();
                }
                if (data["sys_var_id"] != null)
                {
                    request.sys_var_id = data["sys_var_id"].ToObject<string>();
                }
            }

            // sbMsg is passed by ref, so the service may swap in another builder; the length check
            // below reads whichever instance the variable holds after the call.
            var rst = _appService.QuerySettings(request, ref sbMsg);

            // Data is assigned before the error check, so a failed call can still return a partial
            // list next to the message.
            response.data = rst;

            // Only the failure case writes success here. On the success path the flag stays at the
            // DTO's initial value. The same block closes every query action that takes a builder.
            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 更新设置参数
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.BaseResponseDTO UpdateSetting([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.BaseResponseDTO();

            var sbMsg = new StringBuilder();

            // Both sys_var_id and sys_var_value are optional in the body; a request missing either
            // is still forwarded, and the service decides what to do with the nulls.
            var request = new JALVINO.WMS.Application.Models.PricePrintUpdateSettingRequest();

            if (data != null)
            {
                if (data["sys_var_id"] != null)
                {
                    request.sys_var_id = data["sys_var_id"].ToObject<string>();
                }
                if (data["sys_var_value"] != null)
                {
                    request.sys_var_value = data["sys_var_value"].ToObject<string>();
                }
            }

            // The service returns nothing here, so the only way this endpoint learns of a failure
            // is text written into sbMsg.
            _appService.UpdateSetting(request, ref sbMsg);

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 查询仓点信息列表
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryBranchsDTO> QueryBranchs([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryBranchsDTO>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQueryBranchsRequest();

            // branch_no and branch_clsno act as optional filters. Absent keys leave them null
            // rather than empty strings.
            if (data != null)
            {
                if (data["branch_no"] != null)
                {
                    request.branch_no = data["branch_no"].ToObject<string>();
                }
                if (data["branch_clsno"] != null)
                {
                    request.branch_clsno = data["branch_clsno"].ToObject<string>();
                }
            }

            var rst = _appService.QueryBranchs(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 查询往来户信息列表
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQuerySupcustsDTO> QuerySupcusts([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQuerySupcustsDTO>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQuerySupcustsRequest();

            if (data != null)
            {
                // supcust_flag is read as a string whatever JSON type the client sends, because
                // ToObject<string> converts numbers and booleans to their text.
                if (data["supcust_flag"] != null)
                {
                    request.supcust_flag = data["supcust_flag"].ToObject<string>();
                }
            }

            var rst = _appService.QuerySupcusts(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 查询计划调价信息列表
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryPlanPriceDTO> QueryPlanPrice([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryPlanPriceDTO>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQueryPlanPriceRequest();

            if (data != null)
            {
                // The null-conditional form yields null for an absent key in one step. item_no
                // must arrive as a JSON array, for example ["1001","1002"]; a bare string cannot
                // convert to IList<string> and throws before the service runs.
                request.item_no = data["item_no"]?.ToObject<IList<string>>();
                request.branch_no = data["branch_no"]?.ToObject<string>();
                // use_date stays a raw string; any date parsing or format rule belongs to the
                // service.
                request.use_date = data["use_date"]?.ToObject<string>();
            }

            var rst = _appService.QueryPlanPrice(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 查询计划期别
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryPlanDateRangeDTO> QueryPlanDateRange([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryPlanDateRangeDTO>();

            var sbMsg = new StringBuilder();

            // QueryPlanDateRange reuses the plan-price request type and reads the same three keys,
            // so both endpoints accept an identical body.
            var request = new JALVINO.WMS.Application.Models.PricePrintQueryPlanPriceRequest();

            if (data != null)
            {
                request.item_no = data["item_no"]?.ToObject<IList<string>>();
                request.branch_no = data["branch_no"]?.ToObject<string>();
                request.use_date = data["use_date"]?.ToObject<string>();
            }

            // The same request shape goes to a different service method that returns date ranges
            // instead of price rows.
            var rst = _appService.QueryPlanDateRange(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 查询不干胶打印记录
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQuerySheetMastersDTO> QuerySheetMasters([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQuerySheetMastersDTO>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQuerySheetMastersRequest();

            if (data != null)
            {
                // Every key is optional. String filters become null when absent, and the nullable
                // paging values stay null rather than 0, so the service can tell "not given" from
                // an explicit zero.
                request.sheet_no = data["sheet_no"]?.ToObject<string>();
                request.branch_no = data["branch_no"]?.ToObject<string>();
                request.begin_date = data["begin_date"]?.ToObject<string>();
                request.end_date = data["end_date"]?.ToObject<string>();
                // is_approved is a plain bool, so a missing key and an explicit false give the
                // same request.
                request.is_approved = data["is_approved"]?.ToObject<bool>() ?? false;
                request.page_index = data["page_index"]?.ToObject<int?>();
                request.page_size = data["page_size"]?.ToObject<int?>();

                // A missing trans falls back to the enum value whose underlying number is 0. This
                // differs from the nullable filters above, where "not sent" stays distinguishable.
                request.trans = data["trans"]?.ToObject<JALVINO.WMS.Application.Models.SheetTypeEnum>() ?? default(JALVINO.WMS.Application.Models.SheetTypeEnum);
            }

            var rst = _appService.QuerySheetMasters(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 查询不干胶打印记录明细
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQuerySheetDetailsDTO> QuerySheetDetails([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQuerySheetDetailsDTO>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQuerySheetDetailsRequest();

            if (data != null)
            {
                // Same null-conditional reading as QuerySheetMasters. The two flags below are
                // non-nullable and default to false when absent.
                request.sheet_no = data["sheet_no"]?.ToObject<string>();
                request.branch_no = data["branch_no"]?.ToObject<string>();
                request.is_eliminate = data["is_eliminate"]?.ToObject<bool>() ?? false;
                request.is_color = data["is_color"]?.ToObject<bool>() ?? false;

                request.trans = data["trans"]?.ToObject<JALVINO.WMS.Application.Models.SheetTypeEnum>() ?? default(JALVINO.WMS.Application.Models.SheetTypeEnum);
            }

            var rst = _appService.QuerySheetDetails(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 通过商品编码查询
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryItemByItemNoDTO> QueryItemByItemNo([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryItemByItemNoDTO>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQueryItemByItemNoRequest();

            if (data != null)
            {
                if (data["item_no"] != null)
                {
                    // Fields here are read with explicit presence checks. The flag is kept
                    // nullable, so an absent is_eliminate reaches the service as null rather than
                    // false.
                    request.item_no = data["item_no"].ToObject<string>();
                }
                if (data["branch_no"] != null)
                {
                    request.branch_no = data["branch_no"].ToObject<string>();
                }
                if (data["is_eliminate"] != null)
                {
                    // ToObject<bool?> maps JSON true or false to a value and JSON null to null.
                    // Compare QuerySheetDetails, where the same key collapses to false.
                    request.is_eliminate = data["is_eliminate"].ToObject<bool?>();
                }
                if (data["use_date"] != null)
                {
                    request.use_date = data["use_date"].ToObject<string>();
                }
            }

            var rst = _appService.QueryItemByItemNo(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 通过商品条码查询
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryItemByBarcodeDTO> QueryItemByBarcode([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryItemByBarcodeDTO>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQueryItemByBarcodeRequest();

            if (data != null)
            {
                if (data["item_barcode"] != null)
                {
                    // Mirrors QueryItemByItemNo but looks items up by barcode. The other three
                    // keys are read the same way with the same nullable flag.
                    request.item_barcode = data["item_barcode"].ToObject<string>();
                }
                if (data["branch_no"] != null)
                {
                    request.branch_no = data["branch_no"].ToObject<string>();
                }
                if (data["is_eliminate"] != null)
                {
                    request.is_eliminate = data["is_eliminate"].ToObject<bool?>();
                }
                if (data["use_date"] != null)
                {
                    request.use_date = data["use_date"].ToObject<string>();
                }
            }

            var rst = _appService.QueryItemByBarcode(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 通过日期查询今日上架商品
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryNewItemsDTO> QueryNewItems([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryNewItemsDTO>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQueryNewItemsRequest();

            if (data != null)
            {
                // oper_date stays a string; is_color is nullable so the service can apply its own
                // default when the client omits it.
                if (data["oper_date"] != null)
                {
                    request.oper_date = data["oper_date"].ToObject<string>();
                }
                if (data["branch_no"] != null)
                {
                    request.branch_no = data["branch_no"].ToObject<string>();
                }
                if (data["is_color"] != null)
                {
                    request.is_color = data["is_color"].ToObject<bool?>();
                }
            }

            var rst = _appService.QueryNewItems(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 根据关键词查询商品编码
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryOneResponseDTO<string> QueryItemNo([FromBody]JObject data)
        {
            // Unlike the list queries, the result is a single string placed directly in data.
            var response = new JALVINO.WMS.Application.Models.QueryOneResponseDTO<string>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQueryItemNoRequest();

            if (data != null)
            {
                if (data["keyword"] != null)
                {
                    // Only keyword is read; an absent keyword reaches the service as null.
                    request.keyword = data["keyword"].ToObject<string>();
                }
            }

            var rst = _appService.QueryItemNo(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 查询商品列表
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryItemsDTO> QueryItems([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryItemsDTO>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQueryItemsRequest();

            // All eight filters are independent and optional. An empty object sends the service a
            // request with every field null, including both nullable flags.
            if (data != null)
            {
                if (data["branch_no"] != null)
                {
                    request.branch_no = data["branch_no"].ToObject<string>();
                }
                if (data["keyword"] != null)
                {
                    request.keyword = data["keyword"].ToObject<string>();
                }
                if (data["item_clsno"] != null)
                {
                    request.item_clsno = data["item_clsno"].ToObject<string>();
                }
                if (data["item_brand"] != null)
                {
                    request.item_brand = data["item_brand"].ToObject<string>();
                }
                if (data["main_supcust"] != null)
                {
                    request.main_supcust = data["main_supcust"].ToObject<string>();
                }
                if (data["use_date"] != null)
                {
                    request.use_date = data["use_date"].ToObject<string>();
                }
                if (data["is_color"] != null)
                {
                    request.is_color = data["is_color"].ToObject<bool?>();
                }
                if (data["is_eliminate"] != null)
                {
                    request.is_eliminate = data["is_eliminate"].ToObject<bool?>();
                }
            }

            var rst = _appService.QueryItems(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 查询商品级别
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryItemClsDTO> QueryItemCls([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryItemClsDTO>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQueryItemClsRequest();

            if (data != null)
            {
                // item_clsno is the single optional filter; absent means null, and the service
                // decides whether that lists everything.
                if (data["item_clsno"] != null)
                {
                    request.item_clsno = data["item_clsno"].ToObject<string>();
                }
            }

            var rst = _appService.QueryItemCls(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 查询商品品牌
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryItemBrandsDTO> QueryItemBrands([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryItemBrandsDTO>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQueryItemBrandsRequest();

            if (data != null)
            {
                // Same single-filter pattern as QueryItemCls, keyed on item_brand.
                if (data["item_brand"] != null)
                {
                    request.item_brand = data["item_brand"].ToObject<string>();
                }
            }

            var rst = _appService.QueryItemBrands(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 查询商品条码
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryItemBarcodeDTO> QueryItemBarcode([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintQueryItemBarcodeDTO>();

            var sbMsg = new StringBuilder();

            var request = new JALVINO.WMS.Application.Models.PricePrintQueryItemBarcodeRequest();

            if (data != null)
            {
                // item_barcode and item_no are each optional; a body with both sends both to the
                // service.
                if (data["item_barcode"] != null)
                {
                    request.item_barcode = data["item_barcode"].ToObject<string>();
                }
                if (data["item_no"] != null)
                {
                    request.item_no = data["item_no"].ToObject<string>();
                }
            }

            var rst = _appService.QueryItemBarcode(request, ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 查询码制
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintBasecodeTypesDTO> QueryBasecodeTypes([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.PricePrintBasecodeTypesDTO>();

            var sbMsg = new StringBuilder();

            // No body is read; the service is called with only the message builder.
            var rst = _appService.QueryBasecodeTypes(ref sbMsg);

            response.data = rst;

            if (sbMsg.Length > 0)
            {
                response.message = sbMsg.ToString();
                response.success = false;
            }

            return response;
        }

        /// <summary>
        /// 查询未完成打印任务
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [HttpGet]
        public JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.AutoPrintDTO> QueryTodoPrintJob()
        {
            // The action carries both HttpGet and HttpPost, so a poller may use either verb
            // without a body.
            var response = new JALVINO.WMS.Application.Models.QueryListResponseDTO<JALVINO.WMS.Application.Models.AutoPrintDTO>();

            var rst = _appService.QueryTodoPrintJob();

            // An empty job list comes back as success false with data unset and no message. A
            // caller therefore cannot tell "nothing to print" from a failure by the flag alone,
            // only by the missing message.
            if (rst.Count == 0)
            {
                response.success = false;
                return response;
            }
            else
            {
                // With at least one job, success is set explicitly to true, unlike the query
                // actions, which never write true.
                response.success = true;
                response.data = rst;
                return response;
            }
        }

        /// <summary>
        /// 更新未完成打印任务
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.BaseResponseDTO UpdateJobStatus([FromBody]JObject data)
        {
            var response = new JALVINO.WMS.Application.Models.BaseResponseDTO();

            // The reply starts as a failure and becomes true only from the service's result below.
            response.success = false;

            // The checks run in sequence and each one overwrites message, so the last failing
            // check wins. For example, a body {} lacking both keys reports the print_flag message,
            // not the sheet_no one.
            if (data == null)
            {
                response.message = "数据不能为null";
            }

            if (data != null && data["sheet_no"] == null)
            {
                response.message = "sheet_no不能为null";
            }

            if (data != null && data["print_flag"] == null)
            {
                response.message = "print_flag不能为null";
            }

            // Any message means validation failed, so the service is never called with a missing
            // field. This also guarantees data is non-null at the reads below.
            if (!string.IsNullOrEmpty(response.message))
            {
                return response;
            }

            // Both values are converted to strings, so a numeric print_flag such as 1 arrives as
            // "1".
            var sheet_no = data["sheet_no"].ToObject<string>();
            var print_flag = data["print_flag"].ToObject<string>();

            var rst = _appService.UpdateJobStatus(sheet_no, print_flag);

            // success mirrors the service's bool. When the service returns false, message stays
            // empty, so the client gets no reason.
            response.success = rst;

            return response;
        }

        /// <summary>
        /// 添加打印任务
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        public JALVINO.WMS.Application.Models.BaseResponseDTO CreateNewPrintJob([FromBody]JObject data)
        {
            // The entity is created before validation, but it is only filled and used once every
            // required key has been found.
            var entity = new JALVINO.WMS.Application.Models.AutoPrintDTO();

            var response = new JALVINO.WMS.Application.Models.BaseResponseDTO();

            response.success = false;

            if (data == null)
            {
                response.message = "数据不能为null";
            }

            // Same last-wins ordering as UpdateJobStatus. A body missing both sheet_no and
            // trans_no reports only the trans_no message.
            if (data != null && data["sheet_no"] == null)
            {
                response.message = "sheet_no不能为null";
            }

            if (data != null && data["trans_no"] == null)
            {
                response.message = "trans_no不能为null";
            }

            if (!string.IsNullOrEmpty(response.message))
            {
                return response;
            }

            // Only sheet_no and trans_no come from the client; every other job field is fixed
            // here.
            entity.sheet_no = data["sheet_no"].ToObject<string>();
            entity.trans_no = data["trans_no"].ToObject<string>();
            // A new job always starts with print_flag "0" and printed_num 0, whatever the body
            // contains.
            entity.print_flag = "0";
            entity.printed_num = 0;
            // The two timestamps use separate DateTime.Now reads in server local time, so they can
            // differ by a few ticks.
            entity.create_date = DateTime.Now;
            entity.oper_date = DateTime.Now;

            var rst = _appService.CreateNewPrintJob(entity);

            // success is the service's bool; on false, message remains empty.
            response.success = rst;

            return response;
        }

        /// <summary>
        /// 生成Pdf
        /// </summary>
        /// <param name="trans_no"></param>
        /// <param name="sheet_no"></param>
        /// <param name="oper_id"></param>
        /// <param name="print_time"></param>
        /// <returns></returns>
        [HttpPost]
        [HttpGet]
        public string ExportPdf(
            string trans_no, 
            string sheet_no, 
            string oper_id, 
            string print_time)
        {
            // Declared outside the try so pdfFilePath is still in scope when the file is read
            // after the process finishes.
            string pdfFilePath = null;
            string webPageUrl = null;
            string wkhtmltopdfPath = null;
            string filename = null;
            try
            {
                // ApplicationPath is "/" at a site root or a virtual path such as "/wms". Adding
                // the trailing slash makes "/wms" into "/wms/", so the page path below joins
                // without a missing separator.
                webPageUrl = System.Web.HttpContext.Current.Request.ApplicationPath;
                if (!webPageUrl.EndsWith("/")) webPageUrl += "/";
                webPageUrl = "http://" + System.Web.HttpContext.Current.Request.Url.Authority + webPageUrl;
                // Each value is percent-escaped, and null becomes an empty value. For example,
                // sheet_no "A 1&2" becomes "A%201%262", so it cannot split into extra query
                // parameters.
                webPageUrl += "WebPages/Public/autoPrintPreview.html?trans_no=" + Uri.EscapeDataString(trans_no ?? string.Empty) + "&sheet_no=" + Uri.EscapeDataString(sheet_no ?? string.Empty) + "&oper_id=" + Uri.EscapeDataString(oper_id ?? string.Empty) + "&print_time=" + Uri.EscapeDataString(print_time ?? string.Empty);

                // PhysicalApplicationPath ends with a backslash, so the tool path is appended
                // without a separator. The executable must exist under Tools\wkhtmltopdf in the
                // deployed site.
                wkhtmltopdfPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + @"Tools\wkhtmltopdf\wkhtmltopdf.exe";

                // Splitting on the invalid filename characters and rejoining the pieces drops
                // them. For example, "PO/01:2" becomes "PO012". A null sheet_no leaves filename
                // null, which concatenates as empty, giving the file name ".pdf".
                filename = sheet_no == null ? null : string.Concat(sheet_no.Split(Path.GetInvalidFileNameChars()));

                // The output goes to the ExportFiles folder under the site root, and the name
                // depends only on sheet_no, so repeated exports of one sheet write the same file.
                pdfFilePath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "ExportFiles\\" + filename + ".pdf";

                // The PDF is rendered as A4 at 150 dpi with zero margins and no background. The
                // output path is quoted because physical paths can contain spaces, while the URL
                // is already escaped and passed unquoted.
                using (var process = System.Diagnostics.Process.Start(
                    wkhtmltopdfPath,
                    "--disable-smart-shrinking --dpi 150 --page-size A4 --no-background --margin-left 0 --margin-top 0mm  --margin-right 0mm --margin-bottom 0mm " + webPageUrl + " \"" + pdfFilePath + "\""
                    ))
                {
                    // Waiting for the process to exit makes sure wkhtmltopdf has finished writing
                    // before the file is opened. Without the wait, the read below could find no
                    // file or a partial one.
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the paths or starting the tool propagates to Web API,
                // so no PDF read is attempted.
                throw ex;
            }

            byte[] buffer = null;

            // FileMode.Open requires the file to exist, so a conversion that produced no output
            // fails here with an exception rather than returning an empty string.
            using (FileStream fileStream = new FileStream(pdfFilePath, FileMode.Open))
            {
                // The buffer is sized to the whole file and filled in one Read call, so the full
                // PDF is held in memory.
                buffer = new byte[fileStream.Length];
                fileStream.Read(buffer, 0, buffer.Length);
            }

            // Base64 lets the binary PDF travel as a JSON string. It is about a third larger, so a
            // 300,000-byte file becomes 400,000 characters.
            var result = System.Convert.ToBase64String(buffer);

            return result;
        }
    }
}
