/*
 * Defines a generic response that carries one value of type T and a count, on top of the fields of
 * BaseResponseDTO.
 */
namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 单笔信息返回对象
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class QueryOneResponseDTO<T> : BaseResponseDTO
    {
        private int _count;
        public T data { get; set; }//返回
        public int count
        {
            get { return _count; }
            set { _count = value; }
        }

    }

}
