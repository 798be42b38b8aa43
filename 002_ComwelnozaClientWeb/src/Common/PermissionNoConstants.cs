namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// Permission codes under the names some controllers use; each is the PT_PermissionType code
    /// of the same number.
    /// </summary>
    public static class PermissionNoConstants
    {
        public const string P0000 = PT_PermissionType.P0_仅记录日志;
        public const string P0103 = PT_PermissionType.P1_客户订单_订单编辑;
        public const string P0105 = PT_PermissionType.P1_客户订单_订单支付;
        public const string P0201 = PT_PermissionType.P2_外协订单_订单查询;
        public const string P0401 = PT_PermissionType.P4_科目管理;
        public const string P0902 = "P0902";
    }
}

namespace Com._welnoza.ClientWeb.Utilities
{
    using Com._welnoza.ClientWeb.Common;

    /// <summary>Permission codes under the names the finance pages use.</summary>
    public static class PermissionTable
    {
        public const string ANALYZE_PERFORMANCE_P0101 = PT_PermissionType.P1_客户订单_订单查询;
        public const string ACCOUNT_PAYABLE_P0402 = PT_PermissionType.P4_收支明细查询;
        public const string FINANCE_REPORT_P0403 = PT_PermissionType.P4_收支报表;
    }
}
