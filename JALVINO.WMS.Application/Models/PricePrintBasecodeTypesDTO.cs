/*
 * Pairs a barcode type code with its display name, both as strings.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 条码类型
    /// </summary>
    public class PricePrintBasecodeTypesDTO
    {
        public string code_type { get; set; }
        public string code_name { get; set; }
    }
}
