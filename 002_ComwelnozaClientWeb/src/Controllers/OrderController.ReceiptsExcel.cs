/*
 * Exports filtered order payments as an .xls download. getOrderPaymentQuery builds a deferred
 * query over payments of active orders, narrowing it by each non-empty filter and ordering it by
 * payment time. GetOrderReceiptsExcel counts that query and loads at most 30000 rows. It then
 * writes an optional overflow notice, a header row via CreateExcelTableHeader, one bordered row
 * per payment and a SUM formula row, and streams the workbook back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using System.Configuration;
using System.IO;
using System.Data;
using System.Data.Entity.Validation;
using System.Runtime.CompilerServices;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using Com._welnoza.ClientWeb.Utilities;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        #region "==========訂單收款管理=========="
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0409")]
        public ActionResult GetOrderReceiptsExcel(string sBeginDate, string sEndDate, string sCustomerNo, string sCustomerName, string sPaymentType, string sUserName)
        {
            List<OrderReceiptsItem> qData = null;
            // The query is deferred, so it runs twice: once for the full count and once for the
            // capped rows.
            var qOrderPayment = getOrderPaymentQuery(sBeginDate, sEndDate, sCustomerNo, sPaymentType, sUserName, sCustomerName);
            int total = qOrderPayment.Count();
            // The full count stays in total, so the notice below can report how many rows were cut
            // off.
            qData = qOrderPayment.Take<OrderReceiptsItem>(30000).ToList();

            //Create Workboot & Create Sheet
            string sSheetName = "訂單收款列表";
            HSSFWorkbook workbook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();
            ISheet sheet = workbook.CreateSheet(sSheetName);
            CompanySetting _CS = this.GetCompanySettings();
            // Holds the next zero-based row index, shared by the notice, header, data and total
            // rows so each is placed after the previous one.
            int iRow = 0;

            //字串欄位標題和寬度
            string sFieldTitle = "單號,客戶代號,訂單名稱,付款日期,金額,付款方式,收款員工,備註/說明";
            // Widths line up by position with the eight comma-separated titles above.
            List<int> sFieldWidth = new List<int>() { 20, 20, 25, 15, 15, 15, 15, 20 };
            int iFieldCount = sFieldTitle.Split(',').Count();

            //輸出EXCEL表頭樣式
            ICellStyle styleTableTitle = workbook.CreateCellStyle();
            IFont fontTableTitle = workbook.CreateFont();
            fontTableTitle.Boldweight = (short)NPOI.SS.UserModel.FontBoldWeight.Bold;
            styleTableTitle.SetFont(fontTableTitle);

            //若超過筆限制筆數，提示訊息
            if (total > 30000)
            {
                // Takes row 0 and pushes the header down to row 1. For example, total 30500
                // reports 500 rows over the limit.
                IRow exceedRow = sheet.CreateRow(iRow++);
                ICell exceedCell = exceedRow.CreateCell(0);
                exceedCell.SetCellValue("列印資料量須在"+ 30000 +"筆內，目前共有"+ total +"筆，已超過"+ (total- 30000) + "筆。");
                exceedCell.CellStyle = styleTableTitle;
            }
            // The header goes at the current iRow and the post-increment moves data to the next
            // row.
            CreateExcelTableHeader(workbook, sheet, iRow++, sFieldTitle, ',', sFieldWidth, true, 10);

            //輸出Excel每列格式
            ICellStyle styleValue = workbook.CreateCellStyle();            
            styleValue.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            styleValue.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            styleValue.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            styleValue.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            // One style object is shared by every data and total row rather than created per row.
            styleValue.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Distributed;

            //輸出Excel每列資料
            foreach (var item in qData)
            {
                var rowTemp = sheet.CreateRow(iRow++);
                int iCellCount = 0;
                // Cells are filled in the same order as the titles, so adding or moving a column
                // means changing both the title string and these lines.
                rowTemp.CreateCell(iCellCount++).SetCellValue(item.OrderNo);
                rowTemp.CreateCell(iCellCount++).SetCellValue(item.CustomerShortName);
                rowTemp.CreateCell(iCellCount++).SetCellValue(item.OrderName);
                rowTemp.CreateCell(iCellCount++).SetCellValue(item.CreateTime.ToString("yyyy-MM-dd"));
                // Written as a number so the SUM formula in the total row can add the column.
                rowTemp.CreateCell(iCellCount++).SetCellValue(DecimalToDouble(item.Amount));
                rowTemp.CreateCell(iCellCount++).SetCellValue(item.PaymentType);
                rowTemp.CreateCell(iCellCount++).SetCellValue(item.Creator);
                rowTemp.CreateCell(iCellCount++).SetCellValue(item.Memo);
                SetEntireRowCellStyle(rowTemp, styleValue);
            }

            //輸出Excel最後加總列
            if (qData.Count > 0) {
                IRow rowTemp = sheet.CreateRow(iRow++);
                int iCellCount = 0;
                // Converts zero-based indexes to Excel's one-based rows. Take a header at index 0
                // and three data rows at indexes 1–3. The total row then sits at index 4 and iRow
                // becomes 5, giving 5−3=2 and 4, so the formula is SUM(E2:E4). With a notice row,
                // everything shifts down by one.
                int iStrCellCount = iRow - qData.Count;                
                int iEndEndRow = iRow - 1;
                rowTemp.CreateCell(iCellCount++).SetCellValue("共(計)");
                rowTemp.CreateCell(iCellCount++).SetCellValue("");
                rowTemp.CreateCell(iCellCount++).SetCellValue("");
                rowTemp.CreateCell(iCellCount++).SetCellValue("");
                rowTemp.CreateCell(iCellCount++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "E", iStrCellCount, iEndEndRow));
                rowTemp.CreateCell(iCellCount++).SetCellValue("");
                rowTemp.CreateCell(iCellCount++).SetCellValue("");
                rowTemp.CreateCell(iCellCount++).SetCellValue("");
                SetEntireRowCellStyle(rowTemp, styleValue);
            }

            //FileName, ContentType, Output Buffer Setting
            string sFileName = string.Format("{0}({1}).xls", sSheetName, System.DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            // Discards anything already buffered so only the workbook reaches the client. The
            // filename comes from this Content-Disposition header because File is given no
            // download name.
            Response.Clear();
            Response.ContentType = CONTENT_TYPE;
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + sFileName);
            workbook.Write(ms);
            // Rewinds after writing; otherwise File would read from the end and send an empty
            // body.
            ms.Seek(0, SeekOrigin.Begin);
            return File(ms, CONTENT_TYPE);
        }
        #endregion "==========訂單收款管理=========="

        #region "==========收款列表查詢=========="
        /// <summary>
        /// 產生查詢句
        /// </summary>
        /// <param name="sBeginDate"></param>
        /// <param name="sEndDate"></param>
        /// <param name="sCustomerNo"></param>
        /// <param name="sPaymentType"></param>
        /// <param name="sUserName"></param>
        /// <param name="sCustomerName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IQueryable<OrderReceiptsItem> getOrderPaymentQuery(string sBeginDate, string sEndDate, string sCustomerNo, string sPaymentType, string sUserName, string sCustomerName)
        {
            IQueryable<OrderReceiptsItem> qOrderPayment;

            // Only payments whose order is active are kept. The projection lets the later filters
            // use flat item fields that Entity Framework translates to SQL.
            qOrderPayment = Context.OrderPayment.Where(c => c.Order.IsActive == true).Select(c => new OrderReceiptsItem
            {
                OrderNo = c.OrderNo,
                CreateTime = c.CreateTime,
                Creator = c.Creator,
                CustomerFullName = c.Order.Customer.CustomerFullName,
                CustomerShortName = c.Order.Customer.CustomerShortName,
                CustomerNo = c.Order.CustomerNo,
                OrderName = c.Order.OrderName,
                Amount = c.Amount,
                PaymentType = c.PaymentType,
                Memo = c.Memo
            });

            if (!string.IsNullOrEmpty(sBeginDate))
            {
                // DateTime.Parse throws on text it cannot read, so a bad date fails the whole
                // request.
                DateTime startDate = DateTime.Parse(sBeginDate);
                qOrderPayment = qOrderPayment.Where(record => record.CreateTime >= startDate);
            }

            if (!string.IsNullOrEmpty(sEndDate))
            {
                // Moves the end to the last millisecond of that day, so a date given without a
                // time includes all payments made on it.
                DateTime finishedDate = DateTime.Parse(sEndDate);
                finishedDate = finishedDate.AddDays(1);
                finishedDate = finishedDate.AddMilliseconds(-1);
                qOrderPayment = qOrderPayment.Where(record => record.CreateTime <= finishedDate);
            }

            if (!string.IsNullOrEmpty(sCustomerNo))
            {
                // Int32.Parse throws on non-numeric input.
                int intCustomerNo = Int32.Parse(sCustomerNo);
                qOrderPayment = qOrderPayment.Where(record => record.CustomerNo == intCustomerNo);
            }

            if (!string.IsNullOrEmpty(sCustomerName))
            {
                // Matches the text anywhere in either the short or the full customer name.
                qOrderPayment = qOrderPayment.Where(record => record.CustomerShortName.Contains(sCustomerName) || record.CustomerFullName.Contains(sCustomerName));
            }

            if (!string.IsNullOrEmpty(sPaymentType))
            {
                // Payment type must match exactly, while the user name below matches as a
                // substring.
                qOrderPayment = qOrderPayment.Where(record => record.PaymentType == sPaymentType);
            }

            if (!string.IsNullOrEmpty(sUserName))
            {
                qOrderPayment = qOrderPayment.Where(record => record.Creator.Contains(sUserName));
            }

            // Sorting by payment time makes the 30000-row cap keep the earliest payments.
            qOrderPayment = qOrderPayment.OrderBy(r => r.CreateTime);

            return qOrderPayment;
        }
        #endregion

        /// <summary>
        /// 导出Excel文件的内容类型
        /// </summary>
        private const string CONTENT_TYPE = "application/vnd.ms-excel";
    }
}
