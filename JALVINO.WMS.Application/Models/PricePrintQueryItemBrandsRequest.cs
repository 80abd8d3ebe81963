/*
 * One optional brand-code filter, null when not given.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询商品品牌参数
    /// </summary>
    public class PricePrintQueryItemBrandsRequest
    {
        public string item_brand { get; set; }
    }
}
