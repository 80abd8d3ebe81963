/*
 * One detail line of a sheet; sale_price and real_qty are non-nullable decimals, so unset values
 * read 0.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 单据单身
    /// </summary>
    public class PricePrintQuerySheetDetailsDTO
    {
        public string sheet_no { get; set; }
        public string item_no { get; set; }
        public string item_name { get; set; }
        public decimal sale_price { get; set; }
        public decimal real_qty { get; set; }
    }
}
