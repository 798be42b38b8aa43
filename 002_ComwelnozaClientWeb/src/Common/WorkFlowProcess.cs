namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 工序处理方式（公司设置 WorkFlowProcess，保存为数字文本）
    /// </summary>
    public enum WorkFlowProcess
    {
        /// <summary>
        /// 无工序：订单直接为已下单；其它值按默认工作流程走
        /// </summary>
        NoWorkFlow = 0
    }
}
