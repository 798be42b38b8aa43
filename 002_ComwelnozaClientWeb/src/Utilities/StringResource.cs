namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// 工资表导出的文字
    /// </summary>
    public static class StringResource
    {
        /// <summary>
        /// 工作表名（后接月份）
        /// </summary>
        public const string UserList = "工资表";

        /// <summary>
        /// 导出的表头，14列
        /// </summary>
        public const string PayrollExportHeader = "姓名,实发工资,基本工资,津贴,扣款,个人所得税,医疗保险,养老保险,失业保险,工伤保险,生育保险,公积金,绩效工资,调整";

        /// <summary>
        /// 保险金额中个人缴纳部分的前缀
        /// </summary>
        public const string BusinessInside = "个人：";

        /// <summary>
        /// 保险金额中公司缴纳部分的前缀
        /// </summary>
        public const string BusinessOutside = "公司：";

        /// <summary>
        /// 导出文件名：{0} 工作表名，{1} 导出时间
        /// </summary>
        public const string PayrollExportDocFormat = "{0}_{1}.xls";

        /// <summary>
        /// 导出文件名中的时间格式
        /// </summary>
        public const string PayrollExportDocTimeFormat = "yyyyMMddHHmmss";
    }
}
