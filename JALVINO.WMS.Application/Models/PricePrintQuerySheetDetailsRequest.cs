/*
 * Unlike the other requests, is_eliminate and is_color are plain bool here, so a flag that is left
 * out reads as false, not null.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询单据单身参数
    /// </summary>
    public class PricePrintQuerySheetDetailsRequest
    {
        public SheetTypeEnum trans { get; set; }
        public bool is_eliminate { get; set; }
        public bool is_color { get; set; }
        public string sheet_no { get; set; }
        public string branch_no { get; set; }
    }
}
