/*
 * Brand code and name; item_brand matches the field of the same name in PricePrintQueryItemsDTO.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 商品品牌
    /// </summary>
    public class PricePrintQueryItemBrandsDTO
    {
        public string item_brand { get; set; }
        public string item_brandname { get; set; }
    }
}
