/*
 * Two optional string filters, both null when the caller leaves them out.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询门店参数
    /// </summary>
    public class PricePrintQueryBranchsRequest
    {
        public string branch_no { get; set; }
        public string branch_clsno { get; set; }
    }
}
