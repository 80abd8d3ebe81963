/*
 * Carries the issued token as its only field.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// token
    /// </summary>
    public class PricePrintRequestTokenDTO
    {
        public string token { get; set; }
    }
}
