/*
 * supcust_flag is the same field that PricePrintQuerySupcustsRequest filters on.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 供应商客戶
    /// </summary>
    public class PricePrintQuerySupcustsDTO
    {
        public string supcust_no { get; set; }
        public string sup_name { get; set; }
        public string supcust_flag { get; set; }
    }
}
