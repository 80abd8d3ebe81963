/*
 * Pairs one sys_var_id with its new value; it has no branch_no field.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 更新设定参数
    /// </summary>
    public class PricePrintUpdateSettingRequest
    {
        public string sys_var_id { get; set; }
        public string sys_var_value { get; set; }
    }
}
