/*
 * Holds the template name, the #...# markers and the HTML fragments the finance report is built
 * from. Markers in the template are replaced with values, with generated rows, or with attribute
 * text that shows or hides a section. The output name comes from a timestamp, with an html or pdf
 * extension.
 */
namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// 财务报表PDF：模板文件名、模板中的占位符及填入的HTML片段。
    /// 各部分（客户订单、外协订单、进货、账本）的占位符写在该部分外层标签内，如 &lt;tbody#OrderItem#&gt;：
    /// 显示时去掉占位符，不显示时换成 NoneItem 把该部分隐藏。
    /// </summary>
    public static class PdfHtmlTemplate
    {
        /// <summary>
        /// 模板文件（在 TEMPLATE_PATH 下）
        /// </summary>
        public const string FinanceReport = "FinanceReport.html";

        /// <summary>
        /// Marker for the report heading, whose text comes from TitleTime.
        /// </summary>
        public const string Title = "#Title#";

        /// <summary>
        /// 报表标题：{0} 开始日期，{1} 结束日期
        /// </summary>
        public const string TitleTime = "财务报表（{0} 至 {1}）";

        public const string Datetime = "#Datetime#";
        public const string CompanyName = "#CompanyName#";

        /// <summary>
        /// Markers for the income total, the expense total and their balance; the field names
        /// differ from the marker texts, e.g. tbTotal stands for #Balance#.
        /// </summary>
        public const string tbIn = "#TotalIn#";
        public const string tbOut = "#TotalOut#";
        public const string tbTotal = "#Balance#";

        /// <summary>
        /// Each section has three markers: its paid amount, its unpaid amount, and the Item marker
        /// inside its outer tag that decides whether the section shows.
        /// </summary>
        public const string PaidOrder = "#PaidOrder#";
        public const string UnpaidOrder = "#UnpaidOrder#";
        public const string OrderItem = "#OrderItem#";
        public const string PaidFactoryOrder = "#PaidFactoryOrder#";
        public const string UnpaidFactoryOrder = "#UnpaidFactoryOrder#";
        public const string FactoryOrderItem = "#FactoryOrderItem#";
        public const string PaidStockIn = "#PaidStockIn#";
        public const string UnpaidStockIn = "#UnpaidStockIn#";
        public const string StockInItem = "#StockInItem#";

        /// <summary>
        /// 不显示的部分：替换该部分外层标签内的占位符
        /// </summary>
        public const string NoneItem = " style=\"display:none\"";

        /// <summary>
        /// 金额格式，如 12,345.60
        /// </summary>
        public const string NumberTD = "{0:#,0.00}";

        /// <summary>
        /// 收支科目明细的行（收入科目、金额、支出科目、金额）
        /// </summary>
        public const string AccountItems = "#AccountItems#";
        /// <summary>
        /// Pieces for the AccountItems rows: TR opens a row, TDLeft wraps a name or a value
        /// formatted with NumberTD, and TDempty fills a cell that has no value.
        /// </summary>
        public const string TR = "<tr>";
        public const string TDLeft = "<td class=\"left\">{0}</td>";
        public const string TDempty = "<td></td>";

        /// <summary>
        /// 账本部分：显示时占位符换成 AccountBookTable，行填在 AccountBookTables 处
        /// </summary>
        public const string AccountBookItem = "#AccountBookItem#";
        /// <summary>
        /// Starts with a space because it replaces a marker written inside a tag, e.g.
        /// &lt;table#AccountBookItem#&gt; becomes &lt;table class="accountbook"&gt;; NoneItem
        /// starts with a space for the same reason.
        /// </summary>
        public const string AccountBookTable = " class=\"accountbook\"";
        public const string AccountBookTables = "#AccountBookTables#";

        /// <summary>
        /// 账本的一行：科目、交易日期、记账日期、收入、支出、备注
        /// </summary>
        public const string AccountBookTR = "<tr><td class=\"left\">{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td class=\"left\">{5}</td></tr>";

        /// <summary>
        /// 生成文件的名称（不含扩展名）：{0} 时间戳
        /// </summary>
        public const string FinanceFileOutput = "FinanceReport{0}";

        /// <summary>
        /// 文件名加扩展名
        /// </summary>
        public const string FileOutput = "{0}.{1}";
        /// <summary>
        /// These are joined through FileOutput: e.g. a stamp of 123 gives FinanceReport123, then
        /// FinanceReport123.html or FinanceReport123.pdf.
        /// </summary>
        public const string FinanceReportHTML = "html";
        public const string FinanceReportPDF = "pdf";
    }
}
