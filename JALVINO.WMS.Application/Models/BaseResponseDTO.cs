/*
 * success starts as true, so a response reports failure only when code sets it to false.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 返回对象基类
    /// </summary>
    public class BaseResponseDTO
    {
        public bool success { get; set; } = true;
        public string message { get; set; }
    }
}
