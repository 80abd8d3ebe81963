/*
 * A single flag string, left null when the caller omits it.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询供应商客戶参数
    /// </summary>
    public class PricePrintQuerySupcustsRequest
    {
        public string supcust_flag { get; set; }
    }
}
