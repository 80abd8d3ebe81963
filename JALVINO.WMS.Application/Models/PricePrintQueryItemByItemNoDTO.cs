/*
 * Same shape as PricePrintQueryItemByBarcodeDTO; sale_price reads 0 when no value fills it.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 商品
    /// </summary>
    public class PricePrintQueryItemByItemNoDTO
    {
        public string item_no { get; set; }
        public string item_name { get; set; }
        public decimal sale_price { get; set; }
    }
}
