/*
 * Fixed Chinese texts for printing an order or exporting it to Excel. They cover column headers,
 * format strings whose {0} and {1} placeholders are filled by formatting, and the pattern for the
 * export file name. Being const, they are compiled into each place that uses them.
 */
namespace Com._welnoza.ClientWeb.Resources
{
    /// <summary>
    /// 订单打印（导出Excel）文字资源
    /// </summary>
    public static class ResMessage_Log
    {
        /// <summary>
        /// These eight column headers are plain labels with no placeholders.
        /// </summary>
        public const string Resource_PrintOrderOrderNo = "订单编号";
        public const string Resource_PrintOrderCategory = "品类";
        public const string Resource_PrintOrderOrderName = "品名";
        public const string Resource_PrintOrderContent = "内容";
        public const string Resource_PrintOrderMaterial = "材质";
        public const string Resource_PrintOrderUnit = "单位";
        public const string Resource_PrintOrderNumber = "数量";
        public const string Resource_PrintOrderMemo = "备注";

        /// <summary>
        /// 字号设置的单位（如 "10pt"），取数字时去掉
        /// </summary>
        public const string Resource_PrintFrtPointSize = "pt";

        /// <summary>
        /// 接在公司名称后的标题
        /// </summary>
        public const string Resource_PrintFmtOrder = "  订单";

        /// <summary>
        /// {0} 地址，{1} 电话传真
        /// </summary>
        public const string Resource_PrintFmtAddressPhoneFax = "地址：{0}     电话传真：{1}";

        /// <summary>
        /// {0} 制单日期，{1} 交货日期
        /// </summary>
        public const string Resource_PrintFmtCreateDateExpectDate = "制单日期：{0}     交货日期：{1}";

        /// <summary>
        /// {0} 客户，{1} 联系人
        /// </summary>
        public const string Resource_PrintOrderFmtCustomerContact = "客户：{0}     联系人：{1}";

        /// <summary>
        /// {0} 送货地址，{1} 送货方式
        /// </summary>
        public const string Resource_PrintOrderFmtDeliveryAddrTawage = "送货地址：{0}     送货方式：{1}";

        /// <summary>
        /// Unlike the other Fmt strings it holds no placeholder, so arguments passed with it to
        /// string.Format would be left unused. In the strings that do have placeholders, a literal
        /// brace would have to be written as {{ or }}, or formatting throws FormatException.
        /// </summary>
        public const string Resource_PrintOrderFmtOrderMemo = "备注：";

        /// <summary>
        /// {0} 工作表名，{1} 导出时间
        /// </summary>
        public const string Resource_PrintFmtOrderDialogFilename = "{0}_{1}.xls";
    }
}
