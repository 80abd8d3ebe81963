/*
 * Class code and name; item_clsno matches the field in PricePrintQueryItemsDTO.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 商品类别
    /// </summary>
    public class PricePrintQueryItemClsDTO
    {
        public string item_clsno { get; set; }
        public string item_clsname { get; set; }
    }
}
