/*
 * Holds only a free-text keyword for looking up item numbers.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询商品编号参数
    /// </summary>
    public class PricePrintQueryItemNoRequest
    {
        public string keyword { get; set; }
    }
}
