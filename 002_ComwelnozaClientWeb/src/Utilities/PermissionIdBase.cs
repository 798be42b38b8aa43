namespace Com._welnoza.ClientWeb.Utilities
{
    using Com._welnoza.ClientWeb.Common;

    /// <summary>Permission codes under the names the quotation pages use.</summary>
    public static class PermissionIdBase
    {
        /// <summary>
        /// 报价单权限（客户报价）；没有时报价单保存后提示代码 9
        /// </summary>
        public const string _TemplateQuotationCommunity = PT_PermissionType.P3_客户报价;
    }
}
