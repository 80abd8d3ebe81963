/*
 * Mirrors the barcode request but keys on item_no; is_eliminate may be null, and use_date is plain
 * text.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 依商品编码查询商品参数
    /// </summary>
    public class PricePrintQueryItemByItemNoRequest
    {
        public string item_no { get; set; }
        public string branch_no { get; set; }
        public bool? is_eliminate { get; set; }
        public string use_date { get; set; }
    }
}
