/*
 * approve_flag is a string rather than a bool, and oper_date reads DateTime.MinValue when nothing
 * fills it.
 */
using System;

namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 单据
    /// </summary>
    public class PricePrintQuerySheetMastersDTO
    {
        public string sheet_no { get; set; }
        public string branch_no { get; set; }
        public string approve_flag { get; set; }
        public DateTime oper_date { get; set; }
    }
}
