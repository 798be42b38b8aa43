/*
 * Builds two downloadable .xls performance reports: a per-employee summary, and an order-by-order
 * detail for one employee. Both export actions fall back to the current month's completion range
 * when no dates are given, then fetch their rows. The detail rows come from
 * GetUserOrderPerformaceDetailList and the summary rows from GetUserOrderPerformaceList. Each
 * action writes a bold title, filter description lines, a header row, bordered data rows and a SUM
 * total, then streams the workbook as an attachment. The local rowIndex cursor advances with every
 * created row, so optional description lines shift where data and the total formula land.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Common;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using System.IO;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;
using System.Data.Entity;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class ChartController : BaseController
    {
        /// <summary>
        /// Returns one detail item per OrderUser link for this user, keeping only active orders
        /// whose CtStatus and CtInvolved flags are set, narrowed by whichever of the four date
        /// strings are non-empty.
        /// </summary>
        public List<UserOrderPerformanceDetailItem> GetUserOrderPerformaceDetailList(int userId, string TBeginDate, string TEndDate, string CBeginDate, string CEndDate)
        {
            var query = Context.OrderUser.Where(r => r.UserId == userId && r.Order.IsActive && r.Order.CtStatus == true && r.CtInvolved == true);

            if (!string.IsNullOrEmpty(TBeginDate))
            {
                // DateTime.Parse throws a FormatException on text it cannot read, so a malformed
                // date fails the whole request.
                DateTime dt = DateTime.Parse(TBeginDate);
                query = query.Where(r => r.Order.TransactionDate >= dt);
            }

            if (!string.IsNullOrEmpty(TEndDate))
            {
                // End dates are inclusive: the end day becomes midnight of the next day, compared
                // with strict <, so orders at any time on the end day still match.
                DateTime dt = DateTime.Parse(TEndDate).AddDays(1);
                query = query.Where(r => r.Order.TransactionDate < dt);
            }

            if (!string.IsNullOrEmpty(CBeginDate))
            {
                DateTime dt = DateTime.Parse(CBeginDate);
                query = query.Where(r => r.Order.CompletionDate >= dt);
            }

            if (!string.IsNullOrEmpty(CEndDate))
            {
                DateTime dt = DateTime.Parse(CEndDate).AddDays(1);
                query = query.Where(r => r.Order.CompletionDate < dt);
            }

            // The query is materialised first so the UserOrderPerformanceDetailItem constructor
            // runs in memory rather than as part of the database query.
            return query.ToList().Select(r => new UserOrderPerformanceDetailItem(r.Order, r)).ToList();
        }

        /// <summary>
        /// 导出员工绩效考核
        /// </summary>
        [Utilities.Permission(PermissionNo = "P0605")]
        public ActionResult GetUserOrderPerformanceExcel(string TBeginDate, string TEndDate, string CBeginDate, string CEndDate)
        {
            // With no filter at all, the report covers completions from the first of the current
            // month through today.
            if (string.IsNullOrEmpty(CBeginDate) && string.IsNullOrEmpty(CEndDate) && string.IsNullOrEmpty(TBeginDate) && string.IsNullOrEmpty(TEndDate))
            {
                // Month is zero-padded to two digits, e.g. month 3 gives "03", so the text matches
                // the yyyy-MM-dd form used for the end date.
                CBeginDate = string.Format("{0}-{1}-01", DateTime.Now.Year, DateTime.Now.Month.ToString().PadLeft(2, '0'));
                CEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            }

            // Transaction dates stay empty when defaulted, so the summary is filtered only by
            // completion date in that case.
            var list = GetUserOrderPerformaceList(TBeginDate, TEndDate, CBeginDate, CEndDate);

            HSSFWorkbook workBook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();
            var sheet = workBook.CreateSheet("员工绩效考核");
            int rowIndex = 0;
            ICellStyle style = workBook.CreateCellStyle();
            IFont font = workBook.CreateFont();
            font.Boldweight = (short)NPOI.SS.UserModel.FontBoldWeight.Bold;
            style.SetFont(font);
            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue("员工绩效考核");
            // rowIndex was already advanced by the post-increment, so rowIndex - 1 addresses the
            // title row just created.
            sheet.GetRow(rowIndex - 1).GetCell(0).CellStyle = style;

            string gridTextHeaders = "员工姓名,绩效";
            List<int> colWidths = new List<int>() { 36, 20 };

            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue(string.Format("完成时间：{0} 至 {1}", CBeginDate, CEndDate));

            // The order-time line appears only when TBeginDate is given; if TEndDate is empty it
            // prints as a blank after "至".
            if (!string.IsNullOrEmpty(TBeginDate))
            {
                sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue(string.Format("下单时间：{0} 至 {1}", TBeginDate, TEndDate));
            }

            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue("导出日期:" + DateTime.Now.ToString("yyyy-MM-dd"));

            CreateExcelTableHeader(workBook, sheet, rowIndex++, gridTextHeaders, ',', colWidths, true, 10);

            ICellStyle entireDocCellStyle = workBook.CreateCellStyle();
            entireDocCellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            entireDocCellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            entireDocCellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            entireDocCellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            entireDocCellStyle.VerticalAlignment = VerticalAlignment.Distributed;

            // Converts the 0-based row index of the first data row to Excel's 1-based numbering.
            // Without the order-time line, rows 0–3 are title, completion range, export date and
            // header, so rowIndex is 4 and start is 5.
            int start = rowIndex + 1;
            foreach (var item in list)
            {
                IRow hssfrow = sheet.CreateRow(rowIndex++);
                hssfrow.CreateCell(0).SetCellValue(item.UserName);
                // A missing CtAmount is written as 0, and every amount is rounded to two decimals
                // before being stored as a double.
                hssfrow.CreateCell(1).SetCellValue((double)Math.Round(item.CtAmount.HasValue ? item.CtAmount.Value : 0, 2));

                SetEntireRowCellStyle(hssfrow, entireDocCellStyle);
            }

            // The total row is added only when there is at least one data row.
            if (list.Count > 0)
            {
                IRow summaryRow = sheet.CreateRow(rowIndex++);
                summaryRow.CreateCell(0).SetCellValue("合计：");
                // Sums column B over exactly the data rows, e.g. start 5 with 3 items gives
                // SUM(B5:B7).
                summaryRow.CreateCell(1).SetCellFormula(string.Format("SUM(B{0}:B{1})", start, start + list.Count - 1));

                ICellStyle summaryStyle = workBook.CreateCellStyle();
                // Copies the bold title font into the total row's style, then adds the thin
                // borders used by data cells.
                summaryStyle.CloneStyleFrom(style);
                summaryStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                summaryStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                summaryStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                summaryStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                SetEntireRowCellStyle(summaryRow, summaryStyle);
            }

            // Names the file after the completion range, or after the transaction range where a
            // completion bound is empty.
            string filename = string.Format("{0}~{1}.xls", string.IsNullOrEmpty(CBeginDate) ? TBeginDate : CBeginDate, string.IsNullOrEmpty(CEndDate) ? TEndDate : CEndDate);
            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel; charset=UTF-8";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + filename);
            // The workbook is written into the memory stream and then rewound, so File reads it
            // from the first byte.
            workBook.Write(ms);
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            return File(ms, "application/vnd.ms-excel; charset=UTF-8");
        }

        /// <summary>
        /// 导出单员绩效考核
        /// </summary>
        [Utilities.Permission(PermissionNo = "P0605")]
        public ActionResult GetUserOrderPerformanceDetailExcel(int userId, string TBeginDate, string TEndDate, string CBeginDate, string CEndDate)
        {
            if (string.IsNullOrEmpty(CBeginDate) && string.IsNullOrEmpty(CEndDate) && string.IsNullOrEmpty(TBeginDate) && string.IsNullOrEmpty(TEndDate))
            {
                CBeginDate = string.Format("{0}-{1}-01", DateTime.Now.Year, DateTime.Now.Month.ToString().PadLeft(2, '0'));
                CEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            }

            var list = GetUserOrderPerformaceDetailList(userId, TBeginDate, TEndDate, CBeginDate, CEndDate);
            // First throws if no user has this id, which aborts the export before any workbook is
            // built.
            string userName = Context.User.First(r => r.UserId == userId).UserName;
            HSSFWorkbook workBook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();
            var sheet = workBook.CreateSheet("单员绩效考核");
            int rowIndex = 0;
            ICellStyle style = workBook.CreateCellStyle();
            IFont font = workBook.CreateFont();
            font.Boldweight = (short)NPOI.SS.UserModel.FontBoldWeight.Bold;
            style.SetFont(font);
            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue("单员绩效考核");
            sheet.GetRow(rowIndex - 1).GetCell(0).CellStyle = style;

            string gridTextHeaders = "订单编号,下单时间,完成时间,客户,订单名称,进度,价格,利润,绩效";
            List<int> colWidths = new List<int>() { 18, 10, 10, 18, 36, 18, 10, 10, 10 };

            // This extra employee-name line shifts the table down one row compared with the
            // summary report. Without the order-time line, the header sits at row 4 and start
            // becomes 6.
            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue(string.Format("员工姓名：{0}", userName));
            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue(string.Format("完成时间：{0} 至 {1}", CBeginDate, CEndDate));
            if (!string.IsNullOrEmpty(TBeginDate))
            {
                sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue(string.Format("下单时间：{0} 至 {1}", TBeginDate, TEndDate));
            }
            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue("导出日期:" + DateTime.Now.ToString("yyyy-MM-dd"));

            CreateExcelTableHeader(workBook, sheet, rowIndex++, gridTextHeaders, ',', colWidths, true, 10);

            ICellStyle entireDocCellStyle = workBook.CreateCellStyle();
            entireDocCellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            entireDocCellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            entireDocCellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            entireDocCellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            entireDocCellStyle.VerticalAlignment = VerticalAlignment.Distributed;

            int start = rowIndex + 1;
            foreach (var item in list)
            {
                IRow hssfrow = sheet.CreateRow(rowIndex++);
                hssfrow.CreateCell(0).SetCellValue(item.OrderNo);
                hssfrow.CreateCell(1).SetCellValue(item.TransactionDate);
                hssfrow.CreateCell(2).SetCellValue(item.CompleteDate);
                hssfrow.CreateCell(3).SetCellValue(item.CustomerName);
                hssfrow.CreateCell(4).SetCellValue(item.OrderName);
                hssfrow.CreateCell(5).SetCellValue(item.StepName);
                hssfrow.CreateCell(6).SetCellValue((double)Math.Round(item.OrderAmount, 2));

                // A missing profit leaves an empty text cell instead of a zero, so the profit
                // column is not summed.
                if (item.OrderProfit.HasValue)
                {
                    hssfrow.CreateCell(7).SetCellValue((double)Math.Round(item.OrderProfit.Value, 2));
                }
                else
                {
                    hssfrow.CreateCell(7).SetCellValue("");
                }

                // Performance uses the same null-as-zero and two-decimal rounding as the summary
                // report, keeping both totals consistent.
                hssfrow.CreateCell(8).SetCellValue((double)Math.Round(item.CtAmount.HasValue ? item.CtAmount.Value : 0, 2));

                SetEntireRowCellStyle(hssfrow, entireDocCellStyle);
            }

            if (list.Count > 0)
            {
                IRow summaryRow = sheet.CreateRow(rowIndex++);
                summaryRow.CreateCell(0).SetCellValue("合计：");
                // Columns B through H get empty cells so every one of the nine columns in the
                // total row has a cell to carry the summary style.
                summaryRow.CreateCell(1).SetCellValue("");
                summaryRow.CreateCell(2).SetCellValue("");
                summaryRow.CreateCell(3).SetCellValue("");
                summaryRow.CreateCell(4).SetCellValue("");
                summaryRow.CreateCell(5).SetCellValue("");
                summaryRow.CreateCell(6).SetCellValue("");
                summaryRow.CreateCell(7).SetCellValue("");
                summaryRow.CreateCell(8).SetCellFormula(string.Format("SUM(I{0}:I{1})", start, start + list.Count - 1));

                ICellStyle summaryStyle = workBook.CreateCellStyle();
                summaryStyle.CloneStyleFrom(style);
                summaryStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                summaryStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                summaryStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                summaryStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                SetEntireRowCellStyle(summaryRow, summaryStyle);
            }

            // Prefixes the user name to the date range so detail exports for different employees
            // get distinct file names.
            string filename = string.Format("{0}-{1}~{2}.xls", userName, string.IsNullOrEmpty(CBeginDate) ? TBeginDate : CBeginDate, string.IsNullOrEmpty(CEndDate) ? TEndDate : CEndDate);

            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel; charset=UTF-8";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + filename);
            // Same write-then-rewind step as the summary export, so the returned stream starts at
            // its beginning.
            workBook.Write(ms);
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            return File(ms, "application/vnd.ms-excel; charset=UTF-8");
        }
    }
}
