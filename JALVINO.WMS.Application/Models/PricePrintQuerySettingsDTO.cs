/*
 * All four fields are strings, so a numeric or flag setting arrives as text for the caller to
 * parse.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 参数设定
    /// </summary>
    public class PricePrintQuerySettingsDTO
    {
        public string sys_var_id { get; set; }
        public string sys_var_name { get; set; }
        public string sys_var_value { get; set; }
        public string branch_no { get; set; }
    }
}
