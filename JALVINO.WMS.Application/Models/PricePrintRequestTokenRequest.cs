/*
 * Three identifying strings for a token request; any field that is left out stays null.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 请求token参数
    /// </summary>
    public class PricePrintRequestTokenRequest
    {
        public string app_id { get; set; }
        public string app_key { get; set; }
        public string client_id { get; set; }
    }
}
