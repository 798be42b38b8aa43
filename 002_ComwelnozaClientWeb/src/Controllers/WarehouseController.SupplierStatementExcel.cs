/*
 * Builds a supplier statement as an Excel 97-2003 workbook and sends it back as a file download.
 * The action gets matching stock-in records from GetSupplierStatementList and writes a company
 * letterhead and a filter summary. It then writes one sheet row per stock-in detail line, merging
 * the receipt-level columns vertically when a receipt has several lines. A final subtotal row sums
 * the receipt-level money columns with Excel formulas, using a row range tracked while the data
 * rows are written. Whether a supplier id is given decides throughout whether a leading supplier
 * column exists, which shifts every later column index by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using MvcPager;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.HSSF.UserModel;
using System.IO;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class WarehouseController : BaseController
    {
        /// <summary>
        /// 供应商对账
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0406")]
        public ActionResult GetSupplierStatementExcel(string sBeginDate, string sEndDate, int? sSupplierId, int? sPaymentStatus, int? sType, int? sStatus)
        {
            var model = new SupplierStatement();
            // The helper takes status first, unlike this action's parameter order, and returns the
            // filtered, time-sorted list.
            model.List = GetSupplierStatementList(sStatus, sBeginDate, sEndDate, sSupplierId, sPaymentStatus, sType);

            HSSFWorkbook workbook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();

            ISheet sheet = workbook.CreateSheet("供应商对账单");

            var company = GetCompanySettings();

            // rowIndex is the 0-based index of the next row to create; each CreateRow below uses
            // it and then advances it, so rows stack in code order.
            int rowIndex = 0;

            // This bold style is shared by the company name and the statement title, and is later
            // cloned for the subtotal row.
            ICellStyle titleStyle = workbook.CreateCellStyle();
            IFont titleFont = workbook.CreateFont();
            titleFont.Boldweight = (short)FontBoldWeight.Bold;
            titleStyle.SetFont(titleFont);

            ICell companyNameCell = sheet.CreateRow(rowIndex++).CreateCell(0);
            companyNameCell.SetCellValue(company.CompanyNameOnReport);
            companyNameCell.CellStyle = titleStyle;

            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue("地址：" + company.AddressOnReport);
            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue("邮编：" + company.PostCodeOnReport);
            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue("电话：" + company.PhoneFaxOnReport);
            // Leaves row 4 empty as a spacer, so the title lands in row 5, column 4.
            rowIndex++;
            sheet.CreateRow(rowIndex++).CreateCell(4).SetCellValue("供应商对账单");
            // The title cell is fetched back through rowIndex - 1 because rowIndex has already
            // moved past it.
            sheet.GetRow(rowIndex - 1).GetCell(4).CellStyle = titleStyle;

            // header and colWidths hold one entry per column in the same order, 14 each. The merge
            // column numbers and the subtotal layout below rely on this order.
            var header = "出入库日期,出入库单号,产品,单位,数量,单价,小计(￥),备注,市场总额(￥),优惠(￥),总额(￥),已付金额(￥),欠款(￥),备注";
            var colWidths = new List<int> { 10, 18, 26, 12, 12, 12, 12, 18, 12, 12, 12, 12, 12, 50 };
            // Without a supplier filter the sheet can span several suppliers, so a supplier column
            // is prepended and every later column moves right by one. With a filter, the supplier
            // name is printed once above the table instead.
            if (!sSupplierId.HasValue)
            {
                header = "供应商," + header;
                colWidths.Insert(0, 18);
            }
            else
            {
                var rowData = sheet.CreateRow(rowIndex++).CreateCell(0);
                // First throws InvalidOperationException when no supplier has that id.
                rowData.SetCellValue(string.Format("供应商：{0}", Context.Supplier.First(a => a.Id == sSupplierId).Name));
            }
            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue(string.Format("出入库日期：{0} - {1}", sBeginDate, sEndDate));
            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue("导出时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm"));

            CreateExcelTableHeader(workbook, sheet, rowIndex++, header, ',', colWidths, true, 10);

            // 单元格样式
            ICellStyle cellStyle = workbook.CreateCellStyle();
            cellStyle.BorderTop = cellStyle.BorderRight = cellStyle.BorderBottom = cellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.VerticalAlignment = VerticalAlignment.Distributed;

            // subJECellStart is the 1-based Excel row of the first data row (0-based rowIndex +
            // 1), as A1 formulas need. subJECellEnd first assumes one row per receipt and grows by
            // one for each extra detail line. Example with a supplier: the header is at 0-based
            // row 9, so data starts at row 10 and start is 11. Two receipts with 3 and 1 lines
            // give 11 + 2 - 1 = 12, plus 2 extra lines, so 14.
            int subJECellStart = rowIndex + 1, subJECellEnd = subJECellStart + model.List.Count() - 1;
            int mergeCellStart = 0, mergeCellEnd = 0;
            bool showMerge = false;
            foreach (var x in model.List)
            {
                var details = x.StockInDetail.ToList();
                for (var i = 0; i < details.Count; i++)
                {
                    // Only the first detail line of a receipt carries the receipt-level values.
                    // Later lines leave those cells blank, so they can be merged and are not
                    // counted again by the SUM formulas.
                    if (i == 0)
                    {
                        showMerge = true;
                        mergeCellStart = rowIndex;
                        mergeCellEnd = mergeCellStart + details.Count - 1;
                    }
                    else
                    {
                        showMerge = false;
                        subJECellEnd++;
                    }

                    // cellIndex walks left to right, so each value or blank lands under its header
                    // whichever branch runs.
                    var cellIndex = 0;
                    IRow row = sheet.CreateRow(rowIndex++);
                    if (!sSupplierId.HasValue)
                    {
                        if (showMerge)
                        {
                            row.CreateCell(cellIndex++).SetCellValue(x.Supplier.Name);
                        }
                        else
                        {
                            // The empty cell is still created so the row has a cell in every
                            // column.
                            row.CreateCell(cellIndex++);
                        }
                    }

                    if (showMerge)
                    {
                        row.CreateCell(cellIndex++).SetCellValue(x.StockInTime.ToString("yyyy-MM-dd HH:mm"));
                        row.CreateCell(cellIndex++).SetCellValue(x.SN);
                    }
                    else
                    {
                        row.CreateCell(cellIndex++);
                        row.CreateCell(cellIndex++);
                    }
                    row.CreateCell(cellIndex++).SetCellValue(details[i].Material.Name);
                    row.CreateCell(cellIndex++).SetCellValue(details[i].Material.PriceUnit.Name);
                    row.CreateCell(cellIndex++).SetCellValue((double)details[i].Number);
                    // Unit price and line subtotal keep 4 decimals, while receipt totals keep 2.
                    // Math.Round's default rounds halves to the even digit, e.g. 0.125 to 2 places
                    // gives 0.12.
                    row.CreateCell(cellIndex++).SetCellValue((double)(Math.Round(details[i].Price, 4)));
                    row.CreateCell(cellIndex++).SetCellValue((double)(Math.Round(details[i].Amount, 4)));
                    row.CreateCell(cellIndex++).SetCellValue(details[i].Memo);
                    if (showMerge)
                    {
                        row.CreateCell(cellIndex++).SetCellValue((double)(Math.Round(x.MarketAmount, 2)));
                        row.CreateCell(cellIndex++).SetCellValue((double)(Math.Round(x.Discount ?? 0, 2)));
                        row.CreateCell(cellIndex++).SetCellValue((double)(Math.Round(x.Amount, 2)));
                        row.CreateCell(cellIndex++).SetCellValue((double)(Math.Round(x.Paid ?? 0, 2)));
                        // Debt is the total minus the paid amount, with no payment counted as 0;
                        // e.g. an amount of 100 with Paid null shows 100.
                        row.CreateCell(cellIndex++).SetCellValue((double)(Math.Round(x.Amount - (x.Paid ?? 0), 2)));
                        row.CreateCell(cellIndex++).SetCellValue(x.Memo);
                    }
                    else
                    {
                        row.CreateCell(cellIndex++);
                        row.CreateCell(cellIndex++);
                        row.CreateCell(cellIndex++);
                        row.CreateCell(cellIndex++);
                        row.CreateCell(cellIndex++);
                        row.CreateCell(cellIndex++);
                    }

                    SetEntireRowCellStyle(row, cellStyle);
                }
                // Single-line receipts need no merge. Otherwise each region spans mergeCellStart
                // to mergeCellEnd, set when i was 0, which covers exactly this receipt's rows.
                // Only the top cell, which holds the value, stays visible.
                if (details.Count > 1)
                {
                    // These column numbers follow the cell order written above: date, receipt
                    // number and the six receipt-level columns, plus the supplier column when
                    // present.
                    if (!sSupplierId.HasValue)
                    {
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 0, 0));//供应商
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 1, 1));//出入库日期
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 2, 2));//出入库单号
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 9, 9));//市场总额
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 10, 10));//优惠
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 11, 11));//总额
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 12, 12));//已付金额
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 13, 13));//欠款
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 14, 14));//备注
                    }
                    else
                    {
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 0, 0));//出入库日期
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 1, 1));//出入库单号
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 8, 8));//市场总额
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 9, 9));//优惠
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 10, 10));//总额
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 11, 11));//已付金额
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 12, 12));//欠款
                        sheet.AddMergedRegion(new CellRangeAddress(mergeCellStart, mergeCellEnd, 13, 13));//备注
                    }
                }
            }

            // Blank cells fill the columns up to the detail memo. Then come five sums under market
            // total, discount, total, paid and debt, and a blank receipt memo.
            IRow sumRow = sheet.CreateRow(rowIndex++);
            sumRow.CreateCell(0).SetCellValue("小计：");
            sumRow.CreateCell(1).SetCellValue("");
            sumRow.CreateCell(2).SetCellValue("");
            sumRow.CreateCell(3).SetCellValue("");
            sumRow.CreateCell(4).SetCellValue("");
            sumRow.CreateCell(5).SetCellValue("");
            sumRow.CreateCell(6).SetCellValue("");
            sumRow.CreateCell(7).SetCellValue("");
            int cellIndex1;
            // The leading supplier column adds one more blank cell and moves the first sum column
            // from 8 to 9.
            if (!sSupplierId.HasValue)
            {
                sumRow.CreateCell(8).SetCellValue("");
                cellIndex1 = 9;
            }
            else
            {
                cellIndex1 = 8;
            }
            // With no records, subJECellEnd would fall below subJECellStart, so literal zeros are
            // written instead of formulas.
            if (model.List.Count() > 0)
            {
                var noSupplier = !sSupplierId.HasValue;
                sumRow.CreateCell(cellIndex1++).SetCellFormula(string.Format("ROUND(SUM({0}{1}:{0}{2}),2)", noSupplier ? "J" : "I", subJECellStart, subJECellEnd));
                sumRow.CreateCell(cellIndex1++).SetCellFormula(string.Format("ROUND(SUM({0}{1}:{0}{2}),2)", noSupplier ? "K" : "J", subJECellStart, subJECellEnd));
                sumRow.CreateCell(cellIndex1++).SetCellFormula(string.Format("ROUND(SUM({0}{1}:{0}{2}),2)", noSupplier ? "L" : "K", subJECellStart, subJECellEnd));
                sumRow.CreateCell(cellIndex1++).SetCellFormula(string.Format("ROUND(SUM({0}{1}:{0}{2}),2)", noSupplier ? "M" : "L", subJECellStart, subJECellEnd));
                sumRow.CreateCell(cellIndex1++).SetCellFormula(string.Format("ROUND(SUM({0}{1}:{0}{2}),2)", noSupplier ? "N" : "M", subJECellStart, subJECellEnd));
                sumRow.CreateCell(cellIndex1++).SetCellValue("");
            }
            else
            {
                sumRow.CreateCell(cellIndex1++).SetCellValue(Math.Round(0.0, 2));
                sumRow.CreateCell(cellIndex1++).SetCellValue(Math.Round(0.0, 2));
                sumRow.CreateCell(cellIndex1++).SetCellValue(Math.Round(0.0, 2));
                sumRow.CreateCell(cellIndex1++).SetCellValue(Math.Round(0.0, 2));
                sumRow.CreateCell(cellIndex1++).SetCellValue(Math.Round(0.0, 2));
                sumRow.CreateCell(cellIndex1++).SetCellValue("");
            }

            // A cloned style gives the subtotal row bold text with thin borders, without adding
            // borders to the title cells that share titleStyle.
            ICellStyle cellStyle2 = workbook.CreateCellStyle();
            cellStyle2.CloneStyleFrom(titleStyle);
            cellStyle2.BorderTop = cellStyle2.BorderRight = cellStyle2.BorderBottom = cellStyle2.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;

            SetEntireRowCellStyle(sumRow, cellStyle2);


            var fileName = string.Format("供应商对账单,日期区间{0}-{1}.xls", sBeginDate, sEndDate);
            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel";
            // The file name carries the date strings the caller passed in, percent-encoded.
            var encodedFileName = Uri.EscapeDataString(fileName);
            Response.AppendHeader("content-disposition", "attachment; filename=\"" + encodedFileName + "\"; filename*=UTF-8''" + encodedFileName);

            // After Write the stream position is at its end; seeking back to 0 lets File read the
            // whole workbook and not send an empty body.
            workbook.Write(ms);
            ms.Seek(0, SeekOrigin.Begin);
            return File(ms, "application/vnd.ms-excel");
        }

        /// <summary>
        /// Builds one query over stock-ins whose supplier is not system-reserved, adding an AND
        /// condition for each filter that has a value. It then sorts by stock-in time ascending and
        /// runs the query with ToList. A null or empty argument means no filter on that field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<StockIn> GetSupplierStatementList(int? status, string beginDate, string endDate, int? supplierId, int? paymentStatus, int? type)
        {
            var list = Context.StockIn.Where(a => a.Supplier.IsSystemReserved == false);
            if (!string.IsNullOrEmpty(beginDate))
            {
                // DateTime.Parse throws FormatException on text it cannot read; the begin bound is
                // inclusive.
                var startDate = DateTime.Parse(beginDate);
                list = list.Where(a => a.StockInTime >= startDate);
            }
            if (!string.IsNullOrEmpty(endDate))
            {
                var finishedDate = DateTime.Parse(endDate);
                // The end bound moves to the next day with a strict less-than, so a date-only
                // endDate includes its whole day. Example: an end day's 00:00 becomes the next
                // day's 00:00, and a record at 23:59 on the end day still passes.
                finishedDate = finishedDate.AddDays(1);
                list = list.Where(a => a.StockInTime < finishedDate);
            }
            if (supplierId.HasValue)
            {
                list = list.Where(a => a.SupplierId == supplierId);
            }
            if (paymentStatus.HasValue)
            {
                // The enum is cast to int so it can be compared with the numeric filter value.
                list = list.Where(a => (int)a.PaymentStatus == paymentStatus);
            }
            if (status.HasValue)
            {
                list = list.Where(a => a.Status == status);
            }
            if (type.HasValue)
            {
                list = list.Where(a => a.Type == type);
            }
            list = list.OrderBy(a => a.StockInTime);
            return list.ToList();
        }
    }
}
