/*
 * oper_date is carried as a string, not a DateTime, and is_color may be null when omitted.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询新品参数
    /// </summary>
    public class PricePrintQueryNewItemsRequest
    {
        public string oper_date { get; set; }
        public string branch_no { get; set; }
        public bool? is_color { get; set; }
    }
}
