/*
 * Produces three finance outputs for the controller: a PDF finance report, an Excel (.xls) export
 * of account-book entries, and a paged performance list of orders. The PDF is built by replacing
 * placeholder tokens in an HTML template, writing the result under FILE_GENERATION_PATH,
 * converting it with wkhtmltopdf and returning the PDF file. The Excel export builds the workbook
 * in memory with NPOI and streams it back. Data comes from helpers on the same controller
 * (GetReport, GetCompanyAccount, GetFinanceOrder). Both file actions set the response headers
 * before returning, so the browser saves the output under a name built from the date range.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Messages;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Models.ClientSide;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Utilities.ContentResponse;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class FinanceController : BaseController
    {
     #region 报表

        /// <summary>
        /// 07.金融管理_报表(1)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = PermissionTable.FINANCE_REPORT_P0403)]
        public ActionResult GetFinanceReport(string sb, string se, bool sd, bool sf, bool so, bool ss)
        {
            // Only sf, so and ss go to GetReport; sd is not passed and controls just the
            // account-book section further down.
            FinanceReport info = GetReport(sb, se, sf, so, ss);
            // Despite its name, htmlPath holds the template's HTML text, not a path; each later
            // step rewrites it with string.Replace, which replaces every occurrence of a
            // placeholder.
            string htmlPath = System.IO.File.ReadAllText(Path.Combine(TEMPLATE_PATH, PdfHtmlTemplate.FinanceReport));

            // The user-supplied dates are HTML-encoded before entering the title, so characters
            // such as < or & show as text instead of markup.
            htmlPath = htmlPath.Replace(PdfHtmlTemplate.Title, string.Format(PdfHtmlTemplate.TitleTime, HttpUtility.HtmlEncode(sb), HttpUtility.HtmlEncode(se)));
            // The printed date is today's date, independent of the queried range.
            htmlPath = htmlPath.Replace(PdfHtmlTemplate.Datetime, DateTime.Now.Date.ToString(DateFormat.yyyyMMdd));
            PdfHelper pdfhelper = new PdfHelper();
            htmlPath = htmlPath.Replace(PdfHtmlTemplate.tbIn, string.Format(PdfHtmlTemplate.NumberTD, info.TotalIn));
            htmlPath = htmlPath.Replace(PdfHtmlTemplate.tbOut, string.Format(PdfHtmlTemplate.NumberTD, info.TotalOut));
            htmlPath = htmlPath.Replace(PdfHtmlTemplate.tbTotal, string.Format(PdfHtmlTemplate.NumberTD, info.Balance));
            // Each of so, sf and ss chooses between two fills. When set, the paid and unpaid cells
            // are filled and the section marker is cleared. Otherwise the marker becomes NoneItem
            // and the paid and unpaid placeholders are left as they are.
            if (so)
            {
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.PaidOrder, string.Format(PdfHtmlTemplate.NumberTD, info.OrderPaid));
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.UnpaidOrder, string.Format(PdfHtmlTemplate.NumberTD, info.OrderUnpaid));
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.OrderItem, "");
            }
            else
            {
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.OrderItem, PdfHtmlTemplate.NoneItem);
            }
            if (sf)
            {
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.PaidFactoryOrder, string.Format(PdfHtmlTemplate.NumberTD, info.OrderFactoryPaid));
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.UnpaidFactoryOrder, string.Format(PdfHtmlTemplate.NumberTD, info.OrderFactoryUnpaid));
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.FactoryOrderItem, "");
            }
            else
            {
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.FactoryOrderItem, PdfHtmlTemplate.NoneItem);
            }
            if (ss)
            {
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.PaidStockIn, string.Format(PdfHtmlTemplate.NumberTD, info.StockInPaid));
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.UnpaidStockIn, string.Format(PdfHtmlTemplate.NumberTD, info.StockInUnpaid));
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.StockInItem, "");
            }
            else
            {
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.StockInItem, PdfHtmlTemplate.NoneItem);
            }
            htmlPath = htmlPath.Replace(PdfHtmlTemplate.CompanyName, HttpUtility.HtmlEncode(CompanyName));

            // Builds a two-sided table with income entries on the left and expense entries on the
            // right, in the same rows.
            StringBuilder accountItems = new StringBuilder();
            int inCount = info.InList.Count;
            int outCount = info.OutList.Count;
            // The row count is the longer of the two lists. With 3 income and 5 expense entries
            // there are 5 rows, and rows 3 and 4 get two TDempty cells on the income side.
            int count = inCount > outCount ? inCount : outCount;
            for (int i = 0; i < count; i++)
            {
                accountItems.Append(PdfHtmlTemplate.TR);
                if (i < inCount)
                {
                    accountItems.Append(string.Format(PdfHtmlTemplate.TDLeft, HttpUtility.HtmlEncode(info.InList[i].AccountTitle)));
                    // The amount is formatted with NumberTD first, and that text is then wrapped
                    // in a TDLeft cell.
                    accountItems.Append(string.Format(PdfHtmlTemplate.TDLeft, string.Format(PdfHtmlTemplate.NumberTD, info.InList[i].Amount)));
                }
                else
                {
                    accountItems.Append(PdfHtmlTemplate.TDempty);
                    accountItems.Append(PdfHtmlTemplate.TDempty);
                }
                if (i < outCount)
                {
                    accountItems.Append(string.Format(PdfHtmlTemplate.TDLeft, HttpUtility.HtmlEncode(info.OutList[i].AccountTitle)));
                    accountItems.Append(string.Format(PdfHtmlTemplate.TDLeft, string.Format(PdfHtmlTemplate.NumberTD, info.OutList[i].Amount)));
                }
                else
                {
                    accountItems.Append(PdfHtmlTemplate.TDempty);
                    accountItems.Append(PdfHtmlTemplate.TDempty);
                }
            }
            htmlPath = htmlPath.Replace(PdfHtmlTemplate.AccountItems, accountItems.ToString());

            // The table markup replaces AccountBookItem before AccountBookTables is filled, so the
            // row placeholder is substituted only after the table has been inserted.
            if (sd)
            {
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.AccountBookItem, PdfHtmlTemplate.AccountBookTable);
                StringBuilder items = new StringBuilder();
                // Only the date range filters this query; the other four filters are passed as
                // null.
                List<CompanyAccountInfo> list = GetCompanyAccount(null, null, sb, se, null, null).ToList();
                // Entries are listed in CompanyAccountNo order.
                list = list.OrderBy(x => x.CompanyAccountNo).ToList();
                foreach (CompanyAccountInfo x in list)
                {
                    // The amount goes into the income column or the expense column by comparing
                    // AccountTitleType with the enum names. An entry matching neither name gets
                    // two empty amount cells.
                    items.Append(string.Format(PdfHtmlTemplate.AccountBookTR, HttpUtility.HtmlEncode(x.AccountTitleName), x.TransactionDate.ToString(DateFormat.yyyyMMdd), x.Createtime.ToString(DateFormat.yyyyMMdd), x.AccountTitleType == AccountTitleType.In.ToString() ? string.Format(PdfHtmlTemplate.NumberTD, x.Amount) : "", x.AccountTitleType == AccountTitleType.Out.ToString() ? string.Format(PdfHtmlTemplate.NumberTD, x.Amount) : "", HttpUtility.HtmlEncode(x.Memo)));
                }
                htmlPath = htmlPath.Replace(PdfHtmlTemplate.AccountBookTables, items.ToString());
            }
            else { htmlPath = htmlPath.Replace(PdfHtmlTemplate.AccountBookItem, PdfHtmlTemplate.NoneItem);   }

            // The timestamp runs down to ten-thousandths of a second, so requests moments apart
            // get distinct base names.
            string fileName = string.Format(PdfHtmlTemplate.FinanceFileOutput, DateTime.Now.ToString(DateFormat.yyyyMMddHHmmssffff));
            fileName = System.IO.Path.Combine(FILE_GENERATION_PATH, fileName);
            // The HTML and PDF paths share the same base name and differ only in the suffix
            // supplied by FinanceReportHTML or FinanceReportPDF.
            string htmlout = string.Format(PdfHtmlTemplate.FileOutput, fileName, PdfHtmlTemplate.FinanceReportHTML);
            string pdfout = string.Format(PdfHtmlTemplate.FileOutput, fileName, PdfHtmlTemplate.FinanceReportPDF);
            using (StreamWriter sw = new StreamWriter(htmlout))
            {
                sw.Write(htmlPath);
                sw.Close();
            }
            DeleteTemplateFiles();
            // The PDF must exist at pdfout before the File result below reads it.
            pdfhelper.WKHtmlToPdf(htmlout, pdfout, false);
            string downloadName = string.Format(msgCommon.FinanceReportPdfName, sb, se);
            Response.Clear();
            Response.ContentType = MimeExtension.Pdf;
            // The download name embeds the raw sb and se values through
            // msgCommon.FinanceReportPdfName.
            Response.AppendHeader(HeadName.ContentDisposition, ContentType.Attachment + downloadName);
            return File(pdfout, MimeExtension.Pdf);
        }
        #endregion
            
      #region AccountBookZ
        /// <summary>
        /// 账本查询_列表导出
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = PermissionTable.ACCOUNT_PAYABLE_P0402)]
        public ActionResult GetInAndOutExcel(string km, string kl, string sb, string se, string sk, string sUserName)
        {
            // Unlike the PDF report, every search filter from the request is applied here.
            List<CompanyAccountInfo> accountTitles = GetCompanyAccount(km, kl, sb, se, sk, sUserName).ToList();

            
            // HSSFWorkbook writes the older binary .xls format. The MemoryStream receives the
            // workbook only at the end and is handed to the File result.
            HSSFWorkbook excel = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();
            ISheet sheet = excel.CreateSheet("账本查询");
            int rowCount = 0;
            ICellStyle titlestyle = excel.CreateCellStyle();
            IFont font = excel.CreateFont();
            font.Boldweight = (short)FontBoldWeight.Bold;
            titlestyle.SetFont(font);
            // Row 0 holds the bold sheet title in column index 3 (column D).
            sheet.CreateRow(rowCount++).CreateCell(3).SetCellValue("账本查询");
            sheet.GetRow(rowCount - 1).GetCell(3).CellStyle = titlestyle;
            // fieldName splits on ',' into seven headers and tableWidth has seven widths, one per
            // data column written below.
            string fieldName = "账目,出账201301051450,入账201301051450,入账,出账,备注,操作人";
            List<int> tableWidth = new List<int>() { 32, 12, 12, 12, 12, 32, 12 };

            // Rows 1 and 2 hold the query range and print date. The header takes row 3, so data
            // starts at row index 4.
            sheet.CreateRow(rowCount++).CreateCell(0).SetCellValue(string.Format("查询时间：{0}至{1}不含此日期", sb, se));
            sheet.CreateRow(rowCount++).CreateCell(0).SetCellValue("打印时间：" + DateTime.Now.ToString(DateFormat.yyyyMMdd));

            CreateExcelTableHeader(excel, sheet, rowCount++, fieldName, ',', tableWidth, true, 10);

            ICellStyle entireRowCollStyle = excel.CreateCellStyle();
            entireRowCollStyle.BorderTop = BorderStyle.Thin;
            entireRowCollStyle.BorderRight = BorderStyle.Thin;
            entireRowCollStyle.BorderBottom = BorderStyle.Thin;
            entireRowCollStyle.BorderLeft = BorderStyle.Thin;
            entireRowCollStyle.VerticalAlignment = VerticalAlignment.Distributed;

            // startNo turns the 0-based row index into Excel's 1-based row number. rowCount is 4
            // here, so the first data row is Excel row 5.
            int startNo = rowCount + 1;
            int count = 0;
            foreach (CompanyAccountInfo item in accountTitles)
            {
                IRow dataRow = sheet.CreateRow(rowCount++);
                // The column counter restarts for each row, so cells land in columns 0 to 6 in
                // header order.
                count = 0;
                dataRow.CreateCell(count++).SetCellValue(item.AccountTitleName);
                dataRow.CreateCell(count++).SetCellValue(item.TransactionDate.ToString(DateFormat.yyyyMMdd));
                dataRow.CreateCell(count++).SetCellValue(item.Createtime.ToString(DateFormat.yyyyMMdd));
                // Any type other than In is written to the expense column. This differs from the
                // PDF account book, which leaves both cells empty for an unmatched type.
                if (item.AccountTitleType == AccountTitleType.In.ToString())
                {
                    // Amounts are rounded to two places and cast to double, the type NPOI numeric
                    // cells take. Written as numbers, they are what the sum formulas add.
                    dataRow.CreateCell(count++).SetCellValue((double)Math.Round(item.Amount, 2));
                    dataRow.CreateCell(count++).SetCellValue("");
                }
                else
                {
                    dataRow.CreateCell(count++).SetCellValue("");
                    dataRow.CreateCell(count++).SetCellValue((double)Math.Round(item.Amount, 2));
                }
                dataRow.CreateCell(count++).SetCellValue(item.Memo);
                dataRow.CreateCell(count++).SetCellValue(item.Creator);
                SetEntireRowCellStyle(dataRow, entireRowCollStyle);
            }
            //合计列
            if (accountTitles.Count > 0)
            {
                IRow sumRow = sheet.CreateRow(rowCount++);
                sumRow.CreateCell(0).SetCellValue("合计");
                sumRow.CreateCell(1).SetCellValue("");
                sumRow.CreateCell(2).SetCellValue("");
                // The range covers every data row. With 3 entries it is D5 to D7, giving
                // ROUND(SUM(D5:D7),2). Column E gets the same range for expenses.
                sumRow.CreateCell(3).SetCellFormula(string.Format("ROUND(SUM({0}{1}:{0}{2}),2)", "D", startNo, startNo + accountTitles.Count - 1));
                sumRow.CreateCell(4).SetCellFormula(string.Format("ROUND(SUM({0}{1}:{0}{2}),2)", "E", startNo, startNo + accountTitles.Count - 1));
                sumRow.CreateCell(5).SetCellValue("");
                sumRow.CreateCell(6).SetCellValue("");

                ICellStyle sumrowCollStyle1 = excel.CreateCellStyle();
                // The total style copies the bold font from the title style and then adds thin
                // borders.
                sumrowCollStyle1.CloneStyleFrom(titlestyle);
                sumrowCollStyle1.BorderTop = BorderStyle.Thin;
                sumrowCollStyle1.BorderRight = BorderStyle.Thin;
                sumrowCollStyle1.BorderBottom = BorderStyle.Thin;
                sumrowCollStyle1.BorderLeft = BorderStyle.Thin;

                SetEntireRowCellStyle(sumRow, sumrowCollStyle1);
            }
            //创建文件
            string downloadName = string.Format(AccountBook.CompanyAccountBookExportName, sb, se);
            Response.Clear();
            Response.ContentType = MimeExtension.For_Excel;
            Response.AppendHeader(HeadName.ContentDisposition, ContentType.Attachment + downloadName);
            excel.Write(ms);
            // The stream is rewound after writing; otherwise the File result would start reading
            // at its end.
            ms.Seek(0, SeekOrigin.Begin);
            return File(ms, MimeExtension.For_Excel);
        }
        #endregion

    #region 绩效统计
        /// <summary>
        /// 获取绩效统计数据(orders)
        /// </summary>
        /// <param name="sStatus">订单状态</param>
        /// <param name="sCtStatus">抽检状态</param>
        /// <param name="sBeginDate">开始时间</param>
        /// <param name="sEndDate">结束时间</param>
        /// <param name="sCompletionBDate">竣工统计开始时间</param>
        /// <param name="sCompletionEDate">竣工统计结束时间</param>
        /// <param name="sCustomerNo">客户</param>
        /// <param name="sPaymentStatus">收款状态</param>
        /// <param name="sWorkFlow">工作流状态</param>
        /// <param name="sKey">模糊搜索键</param>
        /// <param name="page">页码</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = PermissionTable.ANALYZE_PERFORMANCE_P0101)]
        public ActionResult Performance(string sStatus, string sCtStatus, string sBeginDate, string sEndDate, string sCompletionBDate, string sCompletionEDate
             , string sCustomerNo, string sPaymentStatus, string sWorkFlow, string sKey, string page)
        {
            OrderList result = new OrderList();
            PagerConfig pager = GetPagerConfig(page);
            // Every incoming filter is stored in RouterDirectory under its PageParam key and
            // travels with the result model.
            result.RouterDirectory.Add(PageParam.Status, sStatus);
            result.RouterDirectory.Add(PageParam.BeginDate, sBeginDate);
            result.RouterDirectory.Add(PageParam.EndDate, sEndDate);
            result.RouterDirectory.Add(PageParam.CompletionBDate, sCompletionBDate);
            result.RouterDirectory.Add(PageParam.CompletionEDate, sCompletionEDate);
            result.RouterDirectory.Add(PageParam.CustomerNo, sCustomerNo);
            result.RouterDirectory.Add(PageParam.PaymentStatus, sPaymentStatus);
            result.RouterDirectory.Add(PageParam.CtStatus, sCtStatus);
            result.RouterDirectory.Add(PageParam.WorkFlow, sWorkFlow);
            result.RouterDirectory.Add(PageParam.Key, sKey);
            // The argument order differs from the action's: the completion dates come after
            // sWorkFlow here.
            IQueryable<OrderInfo> query = GetFinanceOrder(sStatus, sCtStatus, sBeginDate, sEndDate, sCustomerNo, sPaymentStatus, sWorkFlow, sCompletionBDate, sCompletionEDate, sKey);
            // Count runs the filtered query for the total across all pages, not just the current
            // one.
            pager.TotalRecord = query.Count();
            if (pager.TotalRecord > 0)
            {
                // The sum is taken only when records exist. Otherwise TotalAmount keeps its
                // default.
                result.TotalAmount = query.Sum(x => x.Amount);   
            }
            // Page 3 with a page size of 20 skips 40 rows and takes the next 20.
            int skip = (pager.CurrentPage - 1) * pager.PageSize;
            IQueryable<OrderInfo> data = query.Skip(skip).Take(pager.PageSize);
            // Only the current page is loaded, and the per-order fields below are filled in
            // memory.
            result.Orders = data.ToList();
            foreach (var item in result.Orders)
            {
                item.PaymentStatusDescription = GetOrderPaymentStatusString(item.PaymentStatus);
                // A missing Paid value counts as 0. An amount of 1500.456 with no payment gives
                // 1500.46, and with 1000 paid it gives 500.46.
                item.Unpaid = Math.Round(item.Amount - (item.Paid.HasValue?item.Paid.Value:0),2);
            }
            // The dropdown lists are attached for the search form before the pager and formatting
            // steps.
            BindPerformSearchdropdownlist(result);
            result.PagerConfig = pager;
            // FormatOrderList runs last, after the orders, totals, pager and dropdowns are all set
            // on the model.
            FormatOrderList(result);
            return View(result);
        }

        /// <summary>
        /// 绩效统计 查询条件下拉菜单值加入
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BindPerformSearchdropdownlist(OrderList oi)
        {
            //客户
            oi.DdlCustomer = BindCustomerDdl();
            //收款状态
            oi.DdlPaymentStatus = GetOrderPaymentStatusDdl();
            //订单状态
            oi.DdlStatus = GetOrderStatusDdl();
            //付款类型
            oi.DdlPaymentType = PaymentTypeDdlWithBlankText;
            //工作流状态
            oi.DdlWorkFlow = BindWorkFlowDdl();
            //抽检状态
            oi.DdlCtStatus = GetOrderCtStatusDdl();
        }
       #endregion       
            
    }
}
