namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 订单/报价明细的报表打印标记（QuotationDetail.IsReportPrint）；0 为默认，打印
    /// </summary>
    public enum ORDER_PRODUCT_TAG
    {
        /// <summary>
        /// 不打印，不计入报价单名称
        /// </summary>
        NonPRINT = 1
    }
}
