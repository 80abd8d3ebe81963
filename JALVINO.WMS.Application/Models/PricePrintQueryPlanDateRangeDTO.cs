/*
 * Both bounds are non-nullable DateTime and read DateTime.MinValue when nothing fills them.
 */
using System;

namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 生效日期范围
    /// </summary>
    public class PricePrintQueryPlanDateRangeDTO
    {
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
    }
}
