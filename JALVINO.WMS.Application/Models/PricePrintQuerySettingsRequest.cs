/*
 * Optional filters by branch and setting id, both null when omitted.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询参数设定参数
    /// </summary>
    public class PricePrintQuerySettingsRequest
    {
        public string branch_no { get; set; }
        public string sys_var_id { get; set; }
    }
}
