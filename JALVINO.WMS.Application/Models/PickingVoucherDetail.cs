/*
 * Holds one picking line. flow_id is a non-nullable decimal while the three quantities are
 * decimal?, so SIDataTable.ToList leaves a quantity null, not 0, when its cell is DBNull.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 拣货明细
    /// </summary>
    public class PickingVoucherDetail
    {
        public decimal flow_id { get; set; }
        public string sheet_no { get; set; }
        public string voucher_no { get; set; }
        public string d_branch_no { get; set; }
        public string item_no { get; set; }
        public decimal? real_qty { get; set; }
        public decimal? large_qty { get; set; }
        public decimal? org_real_qty { get; set; }
        public string branch_no { get; set; }
        public string auto_sheettype { get; set; }
        public string auto_custno { get; set; }
        public string auto_dbranchno { get; set; }
        public string item_state { get; set; }
    }
}
