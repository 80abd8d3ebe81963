/*
 * All eight filters are optional. The strings default to null and both flags are bool?, so absent,
 * true and false stay distinct; use_date is kept as text.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询商品参数
    /// </summary>
    public class PricePrintQueryItemsRequest
    {
        public string branch_no { get; set; }
        public string keyword { get; set; }
        public string item_clsno { get; set; }
        public string item_brand { get; set; }
        public string main_supcust { get; set; }
        public string use_date { get; set; }
        public bool? is_color { get; set; }
        public bool? is_eliminate { get; set; }
    }
}
