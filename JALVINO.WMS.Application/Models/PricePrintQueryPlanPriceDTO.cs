/*
 * A sale price for one item and branch, with a start and end date; unset dates read
 * DateTime.MinValue and an unset price reads 0.
 */
using System;

namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 商品计划售价
    /// </summary>
    public class PricePrintQueryPlanPriceDTO
    {
        public string item_no { get; set; }
        public string branch_no { get; set; }
        public decimal sale_price { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
    }
}
