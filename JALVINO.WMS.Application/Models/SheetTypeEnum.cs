namespace JALVINO.WMS.Application.Models
{
    /// <summary>
    /// Numbering starts at 1, so 0 is not a valid type. Later members follow declaration order
    /// (DI=2 … VS=15), so inserting a member renumbers everything after it.
    /// </summary>
    public enum SheetTypeEnum
    {
        /// <summary>
        /// 采购退货
        /// </summary>
        CR = 1,
        /// <summary>
        /// 配送退货
        /// </summary>
        DI,
        /// <summary>
        /// 配送调拨
        /// </summary>
        DM,
        /// <summary>
        /// 配送发货
        /// </summary>
        DO,
        /// <summary>
        /// 手持终端登记
        /// </summary>
        IPAD,
        /// <summary>
        /// 库存调拨
        /// </summary>
        MI,
        /// <summary>
        /// 出货单
        /// </summary>
        MO,
        /// <summary>
        /// 采购单
        /// </summary>
        PC,
        /// <summary>
        /// 配送单
        /// </summary>
        PDJ,
        /// <summary>
        /// 采购入库
        /// </summary>
        PI,
        /// <summary>
        /// 拣货计划
        /// </summary>
        PLAN,
        /// <summary>
        /// 拣货验货
        /// </summary>
        PO,
        /// <summary>
        /// 采购退货
        /// </summary>
        PS,
        /// <summary>
        /// 销售退货
        /// </summary>
        SO,
        /// <summary>
        /// 变价单
        /// </summary>
        VS
    }
}
