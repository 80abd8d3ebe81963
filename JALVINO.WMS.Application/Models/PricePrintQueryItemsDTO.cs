/*
 * One item whose class and brand codes match PricePrintQueryItemClsDTO and
 * PricePrintQueryItemBrandsDTO; sale_price reads 0 when unset.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 商品
    /// </summary>
    public class PricePrintQueryItemsDTO
    {
        public string item_no { get; set; }
        public string item_name { get; set; }
        public string item_clsno { get; set; }
        public string item_brand { get; set; }
        public decimal sale_price { get; set; }
    }
}
