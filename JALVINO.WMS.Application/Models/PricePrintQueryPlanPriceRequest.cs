/*
 * item_no is a list, so one request can carry several item numbers for a single branch_no and
 * use_date.
 */
using System.Collections.Generic;

namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询商品售价与生效日期范围参数
    /// </summary>
    public class PricePrintQueryPlanPriceRequest
    {
        public IList<string> item_no { get; set; }
        public string branch_no { get; set; }
        public string use_date { get; set; }
    }
}
