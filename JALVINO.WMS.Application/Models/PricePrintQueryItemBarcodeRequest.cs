/*
 * Has the same two fields as PricePrintQueryItemBarcodeDTO, used here as filters.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 查询条码参数
    /// </summary>
    public class PricePrintQueryItemBarcodeRequest
    {
        public string item_barcode { get; set; }
        public string item_no { get; set; }
    }
}
