/*
 * build_date is a non-nullable DateTime, so a row without it reads DateTime.MinValue; an unset
 * sale_price likewise reads 0.
 */
using System;

namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 新品
    /// </summary>
    public class PricePrintQueryNewItemsDTO
    {
        public string item_no { get; set; }
        public string item_name { get; set; }
        public decimal sale_price { get; set; }
        public DateTime build_date { get; set; }
    }
}
