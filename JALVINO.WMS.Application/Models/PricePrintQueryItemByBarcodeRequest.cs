/*
 * is_eliminate is bool?, so it can be absent instead of false, and use_date stays an unparsed
 * string.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 依商品条码查询商品参数
    /// </summary>
    public class PricePrintQueryItemByBarcodeRequest
    {
        public string item_barcode { get; set; }
        public string branch_no { get; set; }
        public bool? is_eliminate { get; set; }
        public string use_date { get; set; }
    }
}
