/*
 * Three string fields; any field that no column or JSON member fills stays null.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 应用端资料
    /// </summary>
    public class PricePrintAppInfoDTO
    {
        public string app_code { get; set; }
        public string app_name { get; set; }
        public string auth_token { get; set; }
    }
}
