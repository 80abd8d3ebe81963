/*
 * One optional class-code filter, null when the caller omits it.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询商品类别参数
    /// </summary>
    public class PricePrintQueryItemClsRequest
    {
        public string item_clsno { get; set; }
    }
}
