/*
 * A single lookup key: the app_code of one application.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询应用端资料参数
    /// </summary>
    public class PricePrintQueryAppInfoRequest
    {
        public string app_code { get; set; }
    }
}
