/*
 * branch_clsno matches the filter of the same name in PricePrintQueryBranchsRequest.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 门店
    /// </summary>
    public class PricePrintQueryBranchsDTO
    {
        public string branch_no { get; set; }
        public string branch_name { get; set; }
        public string branch_clsno { get; set; }
    }
}
