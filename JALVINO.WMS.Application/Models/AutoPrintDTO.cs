/*
 * Holds one print-job row. create_date and oper_date are non-nullable DateTime, so they read
 * DateTime.MinValue when left unset.
 */
using System;

namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 打印工作
    /// </summary>
    public class AutoPrintDTO
    {
        public string sheet_no { get; set; }
        public string trans_no { get; set; }
        public string branch_no { get; set; }
        public string print_flag { get; set; }
        public int printed_num { get; set; }
        public DateTime create_date { get; set; }
        public DateTime oper_date { get; set; }
    }
}
