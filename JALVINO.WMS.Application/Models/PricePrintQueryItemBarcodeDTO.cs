/*
 * Maps a barcode string to the item_no it belongs to.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 商品条码
    /// </summary>
    public class PricePrintQueryItemBarcodeDTO
    {
        public string item_barcode { get; set; }
        public string item_no { get; set; }
    }
}
