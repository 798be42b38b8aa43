/*
 * Builds an .xls workbook listing the order detail lines for a comma-separated set of order
 * numbers and returns it as a download. Company settings choose the optional columns and the body
 * font size. The title, address, date, customer and delivery rows are each merged across the full
 * column span, and the date, customer and delivery rows take their values from the first loaded
 * line's order. Detail rows follow the table header, then an optional merged row joins the orders'
 * memos.
 */
using System;
using System.Web.Security;
using System.IO;
using Com._welnoza.ClientWeb.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Resources;
using System.ComponentModel;
using NPOI.HSSF.UserModel;
using NPOI.SS.Util;
using NPOI.SS.UserModel;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        #region 报表导出

        /// <summary>
        /// 打印(订单打印)
        /// </summary>
        /// <returns></returns>
        public ActionResult PrintOrderExcel(string OrderNos)
        {
            #region 获取数据

            // Splitting on commas gives one entry per order number, e.g. "A1,A2" becomes
            // ["A1","A2"]; an empty entry from a trailing comma matches no order.
            string[] orders = OrderNos.Substring(0, OrderNos.Length).Split(',');

            Com._welnoza.ClientWeb.Models.PrintDeliveryModel delivery = new Com._welnoza.ClientWeb.Models.PrintDeliveryModel();

            // Lines from every requested order are loaded together into one list, and each becomes
            // one data row below.
            delivery.Orders = Context.OrderDetail.Where(p => orders.Contains(p.OrderNo)).ToList();

            // Returning 404 here is what lets the header rows below index Orders[0] without
            // checking for an empty list.
            if (!delivery.Orders.Any())
            {
                return HttpNotFound();
            }

            #endregion

            #region 导出Excel

            Com._welnoza.ClientWeb.Models.CompanySetting cs = GetCompanySettings();

            #region Excel样式设置

            string strSheetName = "订单";

            #region 创建

            HSSFWorkbook hssfWorkbook = new HSSFWorkbook();

            MemoryStream fileStream = new MemoryStream();

            ISheet sheet = hssfWorkbook.CreateSheet(strSheetName);

            #endregion

            #region 动态列处理

            List<string> columnHeadings = new List<string>(); //动态处理表头

            List<int> columnWidths = new List<int>(); //动态处理单元格宽度

            // The count starts at 3 for the fixed name, content and number columns and gains one
            // per enabled optional column, so it equals the heading count; e.g. order number and
            // memo enabled gives 5, and the merged header rows span columns 0 to 4.
            int intFullColumnCount = 3; //默认至少为3列，标题行占多格时需要

            // The order of these adds fixes the column order; the data loop must write cells under
            // the same flags in the same order, or values land under the wrong headings.
            if (cs.PrintOrderOrderNo) { columnHeadings.Add(ResMessage_Log.Resource_PrintOrderOrderNo); columnWidths.Add(20); intFullColumnCount++; }
            if (cs.PrintOrderCategory) { columnHeadings.Add(ResMessage_Log.Resource_PrintOrderCategory); columnWidths.Add(15); intFullColumnCount++; }
            columnHeadings.Add(ResMessage_Log.Resource_PrintOrderOrderName); columnWidths.Add(20);
            columnHeadings.Add(ResMessage_Log.Resource_PrintOrderContent); columnWidths.Add(60);
            if (cs.PrintOrderMaterial) { columnHeadings.Add(ResMessage_Log.Resource_PrintOrderMaterial); columnWidths.Add(20); intFullColumnCount++; }
            if (cs.PrintOrderUnit) { columnHeadings.Add(ResMessage_Log.Resource_PrintOrderUnit); columnWidths.Add(8); intFullColumnCount++; }
            columnHeadings.Add(ResMessage_Log.Resource_PrintOrderNumber); columnWidths.Add(8);
            if (cs.PrintOrderMemo) { columnHeadings.Add(ResMessage_Log.Resource_PrintOrderMemo); columnWidths.Add(20); intFullColumnCount++; }

            #endregion

            #region 字体处理

            // The setting must be a number once trimmed and stripped of the resource suffix; any
            // other leftover text makes short.Parse throw.
            short shotSize = short.Parse(cs.PrintCommonFontSize.Trim().Replace(ResMessage_Log.Resource_PrintFrtPointSize, ""));

            IFont font10 = hssfWorkbook.CreateFont();
            font10.FontHeightInPoints = shotSize;

            ICellStyle cellProp10 = hssfWorkbook.CreateCellStyle();
            cellProp10.SetFont(font10);

            #endregion

            #region 合并 标题、制单日期行

            // Each CreateRow(rownum++) uses the current index and then advances it, so rownum - 1
            // always points at the row just created.
            int rownum = 0; //excel数据行 设置为0行开始

            //合并标题行
            sheet.AddMergedRegion(new CellRangeAddress(rownum, rownum, 0, intFullColumnCount - 1));

            #endregion

            #region 标题 设置

            IFont font16Bold = hssfWorkbook.CreateFont();
            font16Bold.Boldweight = (short)NPOI.SS.UserModel.FontBoldWeight.Bold;
            font16Bold.FontHeightInPoints = 16;

            ICellStyle cellPropReportTitle = hssfWorkbook.CreateCellStyle();
            cellPropReportTitle.SetFont(font16Bold);

            // The title goes in row 0 with a 24-point height and bold 16-point font; its merge was
            // registered above.
            sheet.CreateRow(rownum++).CreateCell(0).SetCellValue(cs.CompanyNameOnReport + ResMessage_Log.Resource_PrintFmtOrder);
            sheet.GetRow(rownum - 1).HeightInPoints = 24;
            sheet.GetRow(rownum - 1).GetCell(0).CellStyle = cellPropReportTitle;

            #endregion

            #region 公司地址、电话 设置

            sheet.CreateRow(rownum++).CreateCell(0).SetCellValue(string.Format(ResMessage_Log.Resource_PrintFmtAddressPhoneFax, cs.AddressOnReport, cs.PhoneFaxOnReport));
            SetExcelRowStyle(sheet.GetRow(rownum - 1), intFullColumnCount, cellProp10);
            //合并 公司地址、电话 行
            sheet.AddMergedRegion(new CellRangeAddress(rownum - 1, rownum - 1, 0, intFullColumnCount - 1));

            #endregion

            #region 制单日期 设置

            ICellStyle cellPropBold = hssfWorkbook.CreateCellStyle();
            cellPropBold.SetFont(font10);
            cellPropBold.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;


            // The expected delivery date comes only from the first line's order and is left blank
            // when it has none, even if several orders are printed.
            sheet.CreateRow(rownum++).CreateCell(0).SetCellValue(string.Format(ResMessage_Log.Resource_PrintFmtCreateDateExpectDate, DateTime.Now.ToString("yyyy-MM-dd"), delivery.Orders[0].Order.ExpectDeliveryDate.HasValue ? delivery.Orders[0].Order.ExpectDeliveryDate.Value.ToString("yyyy-MM-dd") : ""));

            SetExcelRowStyle(sheet.GetRow(rownum - 1), intFullColumnCount, cellProp10);
            sheet.AddMergedRegion(new CellRangeAddress(rownum - 1, rownum - 1, 0, intFullColumnCount - 1));

            sheet.CreateRow(rownum++).CreateCell(0).SetCellValue(string.Format(ResMessage_Log.Resource_PrintOrderFmtCustomerContact, delivery.Orders[0].Order.Customer.CustomerShortName, delivery.Orders[0].Order.Contact));
            SetExcelRowStyle(sheet.GetRow(rownum - 1), intFullColumnCount, cellProp10);
            sheet.AddMergedRegion(new CellRangeAddress(rownum - 1, rownum - 1, 0, intFullColumnCount - 1));
            
            sheet.CreateRow(rownum++).CreateCell(0).SetCellValue(string.Format(ResMessage_Log.Resource_PrintOrderFmtDeliveryAddrTawage, delivery.Orders[0].Order.DeliveryAddress, delivery.Orders[0].Order.DeliveryType));
            SetExcelRowStyle(sheet.GetRow(rownum - 1), intFullColumnCount, cellProp10);
            sheet.AddMergedRegion(new CellRangeAddress(rownum - 1, rownum - 1, 0, intFullColumnCount - 1));

            #endregion

            #region 创建，动态表头，表格cell样式

            // The helper receives the headings as one comma-delimited string with ',' as
            // separator, and the widths in the same order.
            string dynTableColumnHeading = string.Join(",", columnHeadings);

            // Rows 0 to 4 hold title, address, dates, customer and delivery, so the table header
            // lands on row 5 and data starts at row 6.
            CreateExcelTableHeader(hssfWorkbook, sheet, rownum++, dynTableColumnHeading, ',', columnWidths, false, shotSize);

            // Detail cells wrap text so long content stays within the fixed column widths.
            ICellStyle cellProp = hssfWorkbook.CreateCellStyle();
            cellProp.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            cellProp.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            cellProp.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            cellProp.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            cellProp.WrapText = true;
            cellProp.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Bottom;
            cellProp.SetFont(font10);

            // Same borders and font as the detail style but without wrapping; it is used for the
            // memo row.
            ICellStyle cellProp1 = hssfWorkbook.CreateCellStyle();
            cellProp1.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            cellProp1.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            cellProp1.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            cellProp1.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            cellProp1.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Bottom;
            cellProp1.SetFont(font10);
            #endregion

            foreach (var col in delivery.Orders)
            {
                // A counter restarts at 0 for each row and advances only for the columns that
                // exist, keeping cells aligned with the headings.
                IRow dataRow = sheet.CreateRow(rownum++);
                int i = 0;
                if (cs.PrintOrderOrderNo) { dataRow.CreateCell(i++).SetCellValue(col.OrderNo); }
                if (cs.PrintOrderCategory) { dataRow.CreateCell(i++).SetCellValue(col.Category); }
                dataRow.CreateCell(i++).SetCellValue(col.OrderName);
                dataRow.CreateCell(i++).SetCellValue(col.DetailText);
                if (cs.PrintOrderMaterial) { dataRow.CreateCell(i++).SetCellValue(col.Material == null ? "" : col.Material.Name); }
                if (cs.PrintOrderUnit) { dataRow.CreateCell(i++).SetCellValue(col.PriceUnit == null ? "" : col.PriceUnit.Name); }
                dataRow.CreateCell(i++).SetCellValue(NFormat.Fix0or2Decimal(col.Number));
                if (cs.PrintOrderMemo) { dataRow.CreateCell(i++).SetCellValue(col.Memo); }

                SetEntireRowCellStyle(dataRow, cellProp);
            }

            //总价计算
            var temp = from o in delivery.Orders
                       group o by o.OrderNo into gr
                       select gr;
            // Grouping by order number makes each order count once however many lines it has; e.g.
            // order A with three lines and amount 100 plus order B with amount 50 totals 150, not
            // 350. Null discount and paid count as 0.
            delivery.TotalDiscount = temp.Sum(i => i.First().Order.Discount ?? 0);
            delivery.TotalMarketAmount = temp.Sum(i => i.First().Order.MarketAmount);
            delivery.TotalAmount = temp.Sum(i => i.First().Order.Amount);
            delivery.TotalPaid = temp.Sum(i => i.First().Order.Paid ?? 0);
            // Unpaid is derived from the two totals just summed, so it must follow them.
            delivery.TotalUnpaid = delivery.TotalAmount - delivery.TotalPaid;

            // Only orders with a non-empty memo contribute, joined by ";", one entry per order
            // rather than per line.
            delivery.OrderMemo = String.Join(";", temp.Where(i => !string.IsNullOrEmpty(i.First().Order.Memo)).Select(i => i.First().Order.Memo));


            #region 备注

            // The memo row is written only when the setting allows and, like the headers, merges
            // across the full column count.
            if (cs.PrintOrderOrderMemo)
            {
                sheet.CreateRow(rownum++).CreateCell(0).SetCellValue(ResMessage_Log.Resource_PrintOrderFmtOrderMemo + delivery.OrderMemo);
                SetEntireRowCellStyle(sheet.GetRow(rownum - 1), cellProp1, intFullColumnCount);
                sheet.AddMergedRegion(new CellRangeAddress(rownum - 1, rownum - 1, 0, intFullColumnCount - 1));
            }

            #endregion

            #endregion

            #region 打开处理

            // The file name combines the sheet name and the current time through a resource format
            // string.
            string strFilenameDefaultFormat = string.Format(ResMessage_Log.Resource_PrintFmtOrderDialogFilename, strSheetName,DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + strFilenameDefaultFormat);

            // Writing leaves the stream positioned at its end; rewinding to the start lets the
            // file result read the whole workbook instead of nothing.
            hssfWorkbook.Write(fileStream);
            fileStream.Seek(0, SeekOrigin.Begin);

            #endregion

            return File(fileStream, "application/octet-stream");

            #endregion

        } // 订单打印
        #endregion


    }
}
