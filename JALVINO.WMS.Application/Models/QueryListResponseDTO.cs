/*
 * Adds a typed data list to BaseResponseDTO; data starts null, not empty, until it is set.
 */
using System.Collections.Generic;

namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// 列表信息返回对象
    /// </summary>
    public class QueryListResponseDTO<T> : BaseResponseDTO
    {
        public List<T> data { get; set; }
    }
}
