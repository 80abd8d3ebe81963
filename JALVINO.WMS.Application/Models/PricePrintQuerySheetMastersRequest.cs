/*
 * page_index and page_size are int? and stay null when the caller gives no paging. begin_date and
 * end_date are kept as strings, so the model itself never parses a date.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询单据参数
    /// </summary>
    public class PricePrintQuerySheetMastersRequest
    {
        public SheetTypeEnum trans { get; set; }
        public bool is_approved { get; set; }
        public string sheet_no { get; set; }
        public string oper_area { get; set; }
        public string branch_no { get; set; }
        public string begin_date { get; set; }
        public string end_date { get; set; }
        public int? page_index { get; set; }
        public int? page_size { get; set; }
    }
}
