/*
 * Builds a downloadable .xls accounts-receivable statement with NPOI from the orders that
 * GetOrdersList returns for the given filters, and also offers a helper that reads one field out
 * of an order detail's JSON. The export loads the orders and lets CalculateOrderTotals work on the
 * loaded list. It then writes a company header and the filter lines, followed by one bordered row
 * per order detail, merging the order-level cells down across an order's rows, and ends with a SUM
 * total row. Column positions are shared state: columnIndex and the optional leading customer
 * column decide where cells land, which columns are merged and which letters the total formulas
 * use. They must therefore stay in step with the header text and the width list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity.Validation;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        #region 应收账款（对账单）

        /// <summary>
        /// Export to excel document of formatted statements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0404")]
        public ActionResult GetCustomerStatementExcel(string sStatus,
                                                      string sBeginDate,
                                                      string sEndDate,
                                                      string sCustomerNo,
                                                      string sCustomerName,
                                                      string sPaymentStatus,
                                                      string sInvoiceStatus,
                                                      string sContact,
                                                      string sUserName)
        {
            CustomerStatement cs = new CustomerStatement();
            // The filters are handed on in GetOrdersList's own parameter order, which differs from
            // this method's (sCustomerName comes after sContact), and this export always passes
            // null for the sixth filter.
            cs.Query = GetOrdersList(sStatus,
                                            sBeginDate,
                                            sEndDate,
                                            sCustomerNo,
                                            sPaymentStatus,
                                            null,
                                            sInvoiceStatus,
                                            sContact,
                                            sCustomerName,
                                            sUserName);
            // The workbook is built in memory; ms receives its bytes at the end and is handed to
            // File, so nothing is written to disk.
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();

            ISheet sheet = hssfworkbook.CreateSheet("对账单");

            // This counts orders, not detail rows. Above 5000 orders the sheet holds only a
            // one-cell notice asking for a narrower date range, and that sheet is still sent as
            // the download.
            if (cs.Query.Count() > 5000)
            {
                IRow row = sheet.CreateRow(0);
                ICell cell = row.CreateCell(0);
                cell.SetCellValue("提示：导出数据超过5000条，请选择时间区间缩小数据条数后再导出。");
            }
            else
            {
                // The query is materialised once, so the row loop and the Orders.Count used for
                // the formula range see the same list. CalculateOrderTotals runs on that list
                // before any value is written.
                cs.Orders = cs.Query.ToList();

                CalculateOrderTotals(cs);

                CompanySetting cSettings = GetCompanySettings();
                // nRowsIndex is the 0-based row cursor. Each CreateRow takes nRowsIndex++ so rows
                // follow one another, and a bare increment leaves a blank row.
                int nRowsIndex = 0;

                #region 写入公司信息
                // 公司名称
                ICellStyle csCompanyNameStyle = hssfworkbook.CreateCellStyle();
                IFont csCompanyNameFont = hssfworkbook.CreateFont();
                // This bold style is reused for the statement title and cloned for the total row.
                csCompanyNameFont.Boldweight = (short)FontBoldWeight.Bold;
                csCompanyNameStyle.SetFont(csCompanyNameFont);

                ICell cellCompanyName = sheet.CreateRow(nRowsIndex++).CreateCell(0);
                cellCompanyName.SetCellValue(cSettings.CompanyNameOnReport);
                cellCompanyName.CellStyle = csCompanyNameStyle;

                // 公司地址
                IRow rowCAddress = sheet.CreateRow(nRowsIndex++);
                rowCAddress.CreateCell(0).SetCellValue("地    址：" + cSettings.AddressOnReport);

                // 公司邮编
                IRow rowCPostCode = sheet.CreateRow(nRowsIndex++);
                rowCPostCode.CreateCell(0).SetCellValue("邮    编：" + cSettings.PostCodeOnReport);

                // 公司电话
                IRow rowCTelephone = sheet.CreateRow(nRowsIndex++);
                rowCTelephone.CreateCell(0).SetCellValue("电    话：" + cSettings.PhoneFaxOnReport);

                // 空行
                nRowsIndex++;

                // 对账单
                IRow rowStatement = sheet.CreateRow(nRowsIndex++);
                rowStatement.CreateCell(4).SetCellValue("对账单");
                rowStatement.GetCell(4).CellStyle = csCompanyNameStyle;
                #endregion

                #region 写入客户名称等条件

                // With no customer filter the statement mixes customers. A 客户 column is then put
                // in front of the headers and a width of 18 is inserted at index 0, keeping the
                // width list aligned with the 25 headers. With a filter, the customer name goes on
                // a header line instead.
                bool bIsCustomerNoNull = string.IsNullOrEmpty(sCustomerNo);
                string sTableHeader = "日期,单据编号,工作令号,产品名称,材料,单位,详细要求,备注,数量,单价,金额,安装费,运输费,设计费,其他费用,税额,合计金额,折扣,应收金额,已收金额,未收金额,订单经办人,订单创建人,订单状态";
                List<int> lnTableHeaderTextWidth = new List<int> { 10, 18, 18, 26, 20, 10, 50, 26, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 16, 16, 16 };

                if (bIsCustomerNoNull)
                {
                    sTableHeader = "客户," + sTableHeader;
                    lnTableHeaderTextWidth.Insert(0, 18);
                }
                else
                {
                    // sCustomerNo must parse as an int and match a Customer row, because int.Parse
                    // and First throw otherwise.
                    int intCustomerNo = int.Parse(sCustomerNo);
                    ICell cellCustomer = sheet.CreateRow(nRowsIndex++).CreateCell(0);
                    var cc = Context.Customer.First(c => c.CustomerNo == intCustomerNo);

                    cellCustomer.SetCellValue(string.Format("客    户：{0}", cc.CustomerShortName));
                }


                // 期间
                sheet.CreateRow(nRowsIndex++).CreateCell(0).SetCellValue(string.Format("期    间：{0} 至 {1}", sBeginDate, sEndDate));

                // 日期
                sheet.CreateRow(nRowsIndex++).CreateCell(0).SetCellValue("日    期：" + DateTime.Now.ToString("yyyy-MM-dd"));

                // The header row is written at the current cursor, and the cursor then moves past
                // it to the first body row.
                CreateExcelTableHeader(hssfworkbook,
                                       sheet,
                                       nRowsIndex++,
                                       sTableHeader,
                                       ',',
                                       lnTableHeaderTextWidth,
                                       true,
                                       10);
                #endregion


                // Every cell of each detail row gets this thin-bordered style through
                // SetEntireRowCellStyle, including the blank placeholder cells.
                var bodyCellStyle = hssfworkbook.CreateCellStyle();
                bodyCellStyle.BorderTop = BorderStyle.Thin;
                bodyCellStyle.BorderRight = BorderStyle.Thin;
                bodyCellStyle.BorderBottom = BorderStyle.Thin;
                bodyCellStyle.BorderLeft = BorderStyle.Thin;
                bodyCellStyle.VerticalAlignment = VerticalAlignment.Distributed;

                // This converts to the 1-based row numbers that Excel formulas use: after the
                // header, nRowsIndex is the 0-based index of the first body row. Example without a
                // customer filter: the header sits at 0-based row 8, the body starts at 0-based 9,
                // so this is 10.
                int nBodyBeginRowIndex = nRowsIndex + 1; // 内容开始输出的行，用于写计算公式
                // The end row starts at one row per order and is raised by one for each extra
                // detail row inside the loop. Orders with 3 and 1 details give 10 + 2 - 1 = 11,
                // then +2 = 13, so the formulas cover Excel rows 10 to 13.
                int nBodyEndRowIndex = nBodyBeginRowIndex + cs.Orders.Count - 1; // 内容完成输出的行，用于写计算公式

                int nOrderCellBeginRowIndex = 0;
                int nOrderCellEndRowIndex = 0;
                bool nFirst = false;
                // columnIndex holds the sizes of the three column groups: 2 order cells (date,
                // order number), 9 per-detail cells, and 13 order-level cells after them.
                // columnIndex3 is how many of those 13 are the money columns summed in the total
                // row.
                List<int> columnIndex = new List<int>() { 2, 9, 13 };
                int columnIndex3 = 10;

                foreach (var item in cs.Orders)
                {
                    var details = item.OrderDetail.ToList();
                    // An order with no details still gets one row, built from an empty
                    // OrderDetail. This keeps the row count equal to the one-row-per-order start
                    // of nBodyEndRowIndex.
                    if (details.Count == 0) { details.Add(new OrderDetail() { }); }

                    for (int j = 0; j < details.Count; j++)
                    {
                        // The first detail row records the span of rows the whole order will take,
                        // which the merging step after the inner loop uses.
                        if (j == 0)
                        {
                            nFirst = true;
                            nOrderCellBeginRowIndex = nRowsIndex;
                            nOrderCellEndRowIndex = nOrderCellBeginRowIndex + (details.Count - 1);
                        }
                        else { nFirst = false; nBodyEndRowIndex += 1; }

                        int nItemCellIndex = 0;
                        IRow itemrow = sheet.CreateRow(nRowsIndex++);
                        // The customer name goes only on the order's first row; later rows get an
                        // empty cell so the remaining columns stay aligned.
                        if (bIsCustomerNoNull)
                        {
                            if (nFirst)
                            {
                                itemrow.CreateCell(nItemCellIndex++).SetCellValue(item.CustomerShortName);
                            }
                            else
                            {
                                itemrow.CreateCell(nItemCellIndex++);
                            }
                        }

                        if (nFirst)
                        {
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue(item.TransactionDate.ToString("yyyy-MM-dd"));
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue(item.OrderNo);
                        }
                        else
                        {
                            // Later rows get blank placeholders for the date and order-number
                            // columns.
                            for (int i = 0; i < columnIndex[0]; i++) { itemrow.CreateCell(nItemCellIndex++); }
                        }

                        itemrow.CreateCell(nItemCellIndex++).SetCellValue(details[j].Category);
                        itemrow.CreateCell(nItemCellIndex++).SetCellValue(details[j].OrderName);
                        itemrow.CreateCell(nItemCellIndex++).SetCellValue(details[j].Material == null ? "" : details[j].Material.Name);
                        itemrow.CreateCell(nItemCellIndex++).SetCellValue(details[j].PriceUnit == null ? "" : details[j].PriceUnit.Name);

                        // Example: DetailText "A" and TechnicText "B" give "A\r\nB". If only one
                        // of them is non-empty, that one is used; if TechnicText is empty,
                        // DetailText is used as it is.
                        itemrow.CreateCell(nItemCellIndex++).SetCellValue(string.IsNullOrEmpty(details[j].TechnicText) ? details[j].DetailText :
                            (string.IsNullOrEmpty(details[j].DetailText) ? "" : details[j].DetailText + "\r\n") + details[j].TechnicText);
                        itemrow.CreateCell(nItemCellIndex++).SetCellValue(details[j].Memo);

                        // Detail quantities and prices are written per row, with price and amount
                        // rounded to 4 places, while the order-level money below is rounded to 2.
                        itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)details[j].Number);
                        itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)Math.Round(details[j].Price, 4));
                        itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)Math.Round(details[j].Amount, 4));

                        // Order-level values are written only on the first row and left blank on
                        // the others. The SUM formulas therefore count each order once, even
                        // though the cells are merged later.
                        if (nFirst)
                        {
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)Math.Round(item.FeeInstallation == null ? default(decimal) : (decimal)item.FeeInstallation, 2));
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)Math.Round(item.FeeDelivery == null ? default(decimal) : (decimal)item.FeeDelivery, 2));
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)Math.Round(item.FeeDesign == null ? default(decimal) : (decimal)item.FeeDesign, 2));
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)Math.Round(item.FeeOther == null ? default(decimal) : (decimal)item.FeeOther, 2));
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)Math.Round(item.FeeTax == null ? default(decimal) : (decimal)item.FeeTax, 2));
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)Math.Round(item.MarketAmount, 2));

                            itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)Math.Round(item.Discount == null ? default(decimal) : (decimal)item.Discount, 2));
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)Math.Round(item.Amount, 2));
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)Math.Round(item.Paid == null ? default(decimal) : (decimal)item.Paid, 2));
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue((double)Math.Round(item.Unpaid == null ? default(decimal) : (decimal)item.Unpaid, 2));

                            // Only the text before the first space of Contact is kept.
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue(string.IsNullOrEmpty(item.Contact) ? "" : item.Contact.Split(' ')[0]);
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue(item.Creator);
                            itemrow.CreateCell(nItemCellIndex++).SetCellValue(item.StatusDescription);
                        }
                        else
                        {
                            // Thirteen blank cells give later rows the full set of cells, so the
                            // borders and merges cover every column.
                            for (int i = 0; i < columnIndex[2]; i++) { itemrow.CreateCell(nItemCellIndex++); }
                        }

                        // 打印表格线
                        SetEntireRowCellStyle(itemrow, bodyCellStyle);
                    }

                    // 合并单元格
                    if (details.Count > 1)
                    {
                        // Each order-level column is merged vertically across the order's rows.
                        // This happens only when the order spans more than one row.
                        int nCellIndex = 0;

                        for (int i = 0; i < columnIndex[0]; i++)
                        {
                            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(nOrderCellBeginRowIndex, nOrderCellEndRowIndex, nCellIndex, nCellIndex));
                            nCellIndex++;
                        }

                        // When the customer column leads, the loop above has merged columns 0 and
                        // 1 (customer, date), and this call merges column 2 (order number), so all
                        // three leading cells span the order.
                        if (bIsCustomerNoNull) { sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(nOrderCellBeginRowIndex, nOrderCellEndRowIndex, nCellIndex, nCellIndex)); }

                        // The nine per-detail columns are skipped and stay separate per row, so
                        // the order-level merges start at column 11, or 12 with the customer
                        // column.
                        nCellIndex = columnIndex[0] + columnIndex[1] + (bIsCustomerNoNull ? 1 : 0);

                        for (int i = 0; i < columnIndex[2]; i++)
                        {
                            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(nOrderCellBeginRowIndex, nOrderCellEndRowIndex, nCellIndex, nCellIndex));
                            nCellIndex++;
                        }
                    }
                }

                // The total row is written only when orders exist; with an empty result the sheet
                // ends at the header row.
                if (cs.Orders.Count > 0)
                {
                    IRow row = sheet.CreateRow(nRowsIndex++);
                    row.CreateCell(0).SetCellValue("合计：");
                    int nCellIndex = 0;

                    // Blank cells fill the area after the label so the total style and borders
                    // cover the whole row.
                    for (int i = 1; i < columnIndex[0] + columnIndex[1] + (bIsCustomerNoNull ? 1 : 0); i++)
                    {
                        row.CreateCell(i).SetCellValue("");
                    }
                    nCellIndex = columnIndex[0] + columnIndex[1] + (bIsCustomerNoNull ? 1 : 0);

                    // The column letters are fixed: the ten money columns from 安装费 to 未收金额 are
                    // L..U, or M..V when the customer column leads the row, so any column change
                    // must update these letters.
                    row.CreateCell(nCellIndex++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", (bIsCustomerNoNull ? "M" : "L"), nBodyBeginRowIndex, nBodyEndRowIndex));
                    row.CreateCell(nCellIndex++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", (bIsCustomerNoNull ? "N" : "M"), nBodyBeginRowIndex, nBodyEndRowIndex));
                    row.CreateCell(nCellIndex++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", (bIsCustomerNoNull ? "O" : "N"), nBodyBeginRowIndex, nBodyEndRowIndex));
                    row.CreateCell(nCellIndex++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", (bIsCustomerNoNull ? "P" : "O"), nBodyBeginRowIndex, nBodyEndRowIndex));
                    row.CreateCell(nCellIndex++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", (bIsCustomerNoNull ? "Q" : "P"), nBodyBeginRowIndex, nBodyEndRowIndex));
                    row.CreateCell(nCellIndex++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", (bIsCustomerNoNull ? "R" : "Q"), nBodyBeginRowIndex, nBodyEndRowIndex));
                    row.CreateCell(nCellIndex++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", (bIsCustomerNoNull ? "S" : "R"), nBodyBeginRowIndex, nBodyEndRowIndex));
                    row.CreateCell(nCellIndex++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", (bIsCustomerNoNull ? "T" : "S"), nBodyBeginRowIndex, nBodyEndRowIndex));
                    row.CreateCell(nCellIndex++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", (bIsCustomerNoNull ? "U" : "T"), nBodyBeginRowIndex, nBodyEndRowIndex));
                    row.CreateCell(nCellIndex++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", (bIsCustomerNoNull ? "V" : "U"), nBodyBeginRowIndex, nBodyEndRowIndex));

                    // The remaining three order-level columns (contact, creator, status) get blank
                    // cells.
                    for (int i = 0; i < columnIndex[2] - columnIndex3; i++) { row.CreateCell(nCellIndex++).SetCellValue(""); }

                    ICellStyle totalStyle = hssfworkbook.CreateCellStyle();
                    // The total row is bold like the title, with thin borders added.
                    totalStyle.CloneStyleFrom(csCompanyNameStyle);
                    totalStyle.BorderTop = BorderStyle.Thin;
                    totalStyle.BorderRight = BorderStyle.Thin;
                    totalStyle.BorderBottom = BorderStyle.Thin;
                    totalStyle.BorderLeft = BorderStyle.Thin;
                    SetEntireRowCellStyle(row, totalStyle);
                }
            }

            // The file name is built directly from the raw date strings passed in.
            string sExcelName = string.Format("{0}到{1}的对账单.xls", sBeginDate, sEndDate);

            // The response headers are set here, and Content-Disposition supplies the download
            // file name.
            Response.Clear();
            Response.ContentType = "application/ms-excel";
            Response.AppendHeader("Content-Disposition", "attachment;fileName=" + sExcelName);
            hssfworkbook.Write(ms);
            // The stream is rewound so File reads the workbook from its first byte.
            ms.Seek(0, SeekOrigin.Begin);
            return File(ms, "application/ms-excel");
        }

        /// <summary>
        /// 从订单子项目的Detail中获取对应字段名称的值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFieldsValueFromDetail(string field, string detail, string category)
        {
            // A null or empty detail returns an empty string before any parsing.
            if (string.IsNullOrEmpty(detail)) { return string.Empty; }

            JavaScriptSerializer jss = new JavaScriptSerializer();
            // JavaScriptSerializer turns a JSON object into a Dictionary<string, object>. Arrays
            // or scalars fail the cast below, leaving ddd null, so the result is an empty string.
            var oo = jss.Deserialize(detail, typeof(object));

            // Both prefixes are removed from category and field so keys with or without a prefix
            // compare alike. The try below covers only the key scan, so a JSON parse error or a
            // null category reaches the caller.
            category = category.Replace("服装标识_", "").Replace("牵引绳_", "");
            field = field.Replace("服装标识_", "").Replace("牵引绳_", "");

            object obj = null;
            var ddd = oo as Dictionary<string, object>;
            try
            {
                if (ddd != null)
                {
                    foreach (var d in ddd)
                    {
                        // A key matches when, after removing the two prefixes and every "_" +
                        // category, it equals field. Example: key "Color_Shirt" with category
                        // "Shirt" reduces to "Color" and matches field "Color". The first match
                        // wins, and a null value returns an empty string.
                        if (d.Key.Replace("服装标识_", "").Replace("牵引绳_", "").Replace("_" + category, "") == field)
                        {
                            obj = d.Value;
                            if (obj != null) { return obj.ToString(); }
                            else { return string.Empty; }
                        }
                    }
                }
            }
            catch { }

            // No matching key gives an empty string.
            return string.Empty;
        }

        #endregion
    }
}
