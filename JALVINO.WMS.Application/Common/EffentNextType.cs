namespace JALVINO.WMS.Application.Common
{
    /// <summary> 指示下一条语句是否被执行 </summary>
    public enum EffentNextType
    {
        /// <summary>不管前面语句是否执行成功，都执行下一条语句</summary>
        None,

        /// <summary>只有当前面的语句执行成功才会执行下一条语句</summary>
        WhenHaveContine,

        /// <summary>只有当前面的语句执行失败才会执行下一条语句</summary>
        WhenNoHaveContine,

        /// <summary>必须要前面的语句执行成功才会执行下一条语句,并且要检测当前语句所影响的行数必须大于0</summary>
        ExcuteEffectRows,

        /// <summary>引发一个操作结束后的事件</summary>
        SolicitationEvent
    }
}
