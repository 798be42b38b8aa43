/*
 * Builds the order aging report as a legacy .xls download with NPOI, and adds order-related
 * helpers beside it. Filtered orders from GetOrders are capped at 30000 and passed to
 * FormatOrderList. Each order detail then becomes one sheet row, and order-level columns are
 * merged across an order's rows. A running row counter drives the whole layout: merge ranges and
 * the footer's SUM formula ranges are both derived from it. The other members zero monetary fields
 * when a permission is absent, hand an order number to a view, and page through payment receipts
 * for a date range.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Common;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        [Permission(PermissionNo = "P0408")]
        public ActionResult GetOrderAgingExcel(string sCustomerNo, string sCustomerName, string sContact, int? sOrderAging)
        {
            // The model is only a carrier for the capped order list, so that FormatOrderList can
            // work on it before rows are written.
            var data = new CustomerStatement();

            // The count is taken on the full query before the cap, so it still reflects every
            // matching order and can trigger the truncation notice below.
            var source = GetOrders(sCustomerNo, sContact, sCustomerName, sOrderAging);
            var count = source.Count();

            // At most 30000 orders are loaded. Everything after this works on data.Orders, not on
            // the query.
            data.Orders = source.Take(30000).ToList();

            //Format order amount info by checking user's permission
            FormatOrderList(data);

            //创建Excel文件的对象
            var workbook = new HSSFWorkbook();
            // The stream is not disposed here because it is handed to the File result at the end.
            var ms = new System.IO.MemoryStream();
            //添加一个sheet
            var sheet1 = workbook.CreateSheet(Resources.String.System.Resources.AgingReport);

            // These company settings supply the name, address, post code and phone/fax lines at
            // the top of the sheet.
            var ourCompany = GetCompanySettings();

            // This is the zero-based number of the next sheet row. Every CreateRow(index++)
            // advances it, so each optional header row shifts the data table and all ranges
            // derived from it.
            var index = 0;

            //设置字体为粗体
            var cellStyle = workbook.CreateCellStyle();
            // The bold style is used for the company name, the truncation notice and the title. It
            // is also cloned as the base of the footer style.
            var cellFont = workbook.CreateFont();
            cellFont.Boldweight = (short)FontBoldWeight.Bold;
            cellStyle.SetFont(cellFont);

            //给sheet1添加第一行的头部标题
            var cell00 = sheet1.CreateRow(index++).CreateCell(0);
            cell00.SetCellValue(ourCompany.CompanyNameOnReport);
            cell00.CellStyle = cellStyle;

            // The notice row is added only when the query matched more than the cap, for example
            // 30001 orders. It pushes every later row down by one.
            if (count > 30000)
            {
                cell00 = sheet1.CreateRow(index++).CreateCell(0);
                cell00.SetCellValue("*只导出前30000条数据。");
                cell00.CellStyle = cellStyle;
            }

            sheet1.CreateRow(index++).CreateCell(0).SetCellValue("地址：" + ourCompany.AddressOnReport);

            sheet1.CreateRow(index++).CreateCell(0).SetCellValue("邮编：" + ourCompany.PostCodeOnReport);

            sheet1.CreateRow(index++).CreateCell(0).SetCellValue("电话/传真：" + ourCompany.PhoneFaxOnReport);

            // Skipping the index leaves one empty row before the title.
            index++;

            // The title sits in column 4. index has already been incremented, so GetRow(index - 1)
            // returns the row just created.
            sheet1.CreateRow(index++).CreateCell(4).SetCellValue(Resources.String.System.Resources.AgingReport);
            sheet1.GetRow(index - 1).GetCell(4).CellStyle = cellStyle;

            // Each header label is an enum member name. The seventeen names are joined with
            // commas, and that comma is the separator passed to CreateExcelTableHeader. They line
            // up one-to-one with the seventeen widths below.
            var headerText = string.Join(",",
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.OrderDate),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.OrderNo),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.OrderName),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.MaterialName),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.PriceUnitName),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.ExpDate),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.Memo),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.Number),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.Price),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.Amount),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.MarketAmount),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.Discount),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.AmountForApp),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.Payment),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.Owed),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.Contact),
                Enum.GetName(typeof(ExcelColumn_OrderAging), ExcelColumn_OrderAging.OrderAging));

            // The widths follow the header order: date 10, order number 18, order name 26, and so
            // on.
            var colWidth = new List<int>() { 10, 18, 26, 20, 10, 50, 26, 12, 12, 12, 12, 12, 12, 12, 12, 16, 16 };

            // Without a customer filter, a customer column is prepended to both the header and the
            // widths. This moves every later column right by one, which is why the merge columns
            // and footer formula letters differ between the two branches further down.
            if (string.IsNullOrEmpty(sCustomerNo))
            {
                headerText = "客户," + headerText;
                colWidth.Insert(0, 18);
            }
            else
            {
                // A non-numeric value makes int.Parse throw. A number with no matching customer
                // makes First throw. The customer's short name goes in a line above the table
                // instead of in a column.
                var intCustomerNo = int.Parse(sCustomerNo);
                var customerCell = sheet1.CreateRow(index++).CreateCell(0);
                var customerRow = Context.Customer.First(a => a.CustomerNo == intCustomerNo);
                //添加客户名称
                customerCell.SetCellValue(string.Format("客户：{0}", customerRow.CustomerShortName));
            }

            // This date uses the server's local clock.
            var rowDate = sheet1.CreateRow(index++);
            //添加生成日期
            rowDate.CreateCell(0).SetCellValue("生成日期：" + DateTime.Now.ToString("yyyy-MM-dd"));

            //添加header
            CreateExcelTableHeader(workbook, sheet1, index++, headerText, ',', colWidth, true, 10);

            // A thin border on all sides, applied to every data row after its cells are created.
            var cellStyle2 = workbook.CreateCellStyle();
            cellStyle2.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle2.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle2.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle2.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle2.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Distributed;

            // beginRow and endRow are one-based Excel row numbers for the footer's SUM ranges.
            // index now points at the first data row (zero-based), hence the +1. endRow starts by
            // assuming one row per order and grows at each extra detail row. Example: index 9
            // gives beginRow 10. With 3 orders, endRow starts at 12, and becomes 13 if one order
            // has two details.
            var beginRow = index + 1;
            var endRow = beginRow + data.Orders.Count - 1;

            var beginIndex = 0;
            var endIndex = 0;

            // This is true only on an order's first row. Order-level values are written there,
            // while the other rows of the same order get empty cells.
            var bIsFirst = false;

            foreach (var order in data.Orders)
            {
                // An order with no details still gets one row through a blank OrderDetail. This
                // keeps the one-row-per-order assumption behind endRow and the merge logic true.
                var details = order.OrderDetail.ToList();
                if (details.Count == 0)
                {
                    details.Add(new OrderDetail());
                }

                for (var iDetail = 0; iDetail < details.Count; iDetail++)
                {
                    if (iDetail == 0)
                    {
                        //主单首行
                        bIsFirst = true;
                        // These are the zero-based rows this order will occupy, used for merging.
                        // For example, index 9 with 3 details gives rows 9 to 11.
                        beginIndex = index;
                        endIndex = beginIndex + (details.Count - 1);
                    }
                    else
                    {
                        //主单其他行
                        bIsFirst = false;
                        // Each extra detail row extends the footer's SUM range by one.
                        endRow++;
                    }

                    // The column counter restarts for each row. The optional customer column is
                    // the first thing that can advance it.
                    var iIndex = 0;
                    var row = sheet1.CreateRow(index++);

                    // The customer cell is filled only on the order's first row. Later rows get an
                    // empty cell, so column positions stay aligned.
                    if (string.IsNullOrEmpty(sCustomerNo))
                    {
                        if (bIsFirst)
                        {
                            //客户名称
                            row.CreateCell(iIndex++).SetCellValue(order.CustomerShortName);
                        }
                        else
                        {
                            //客户名称
                            row.CreateCell(iIndex++);
                        }
                    }

                    // Empty cells are still created on non-first rows, so every column has a cell
                    // and the row keeps the same width.
                    if (bIsFirst)
                    {
                        //订单日期
                        row.CreateCell(iIndex++).SetCellValue(order.TransactionDate.ToString("yyyy-MM-dd"));

                        //订单编号
                        row.CreateCell(iIndex++).SetCellValue(order.OrderNo);
                    }
                    else
                    {
                        //订单日期
                        row.CreateCell(iIndex++);

                        //订单编号
                        row.CreateCell(iIndex++);
                    }

                    //订单名称
                    row.CreateCell(iIndex++).SetCellValue(details[iDetail].OrderName);

                    //制品
                    row.CreateCell(iIndex++).SetCellValue(details[iDetail].Material == null ? "" : details[iDetail].Material.Name);

                    //单位
                    row.CreateCell(iIndex++).SetCellValue(details[iDetail].PriceUnit == null ? "" : details[iDetail].PriceUnit.Name);

                    //加工说明
                    row.CreateCell(iIndex++).SetCellValue(details[iDetail].DetailText);

                    //备注
                    row.CreateCell(iIndex++).SetCellValue(details[iDetail].Memo);

                    //数量
                    row.CreateCell(iIndex++).SetCellValue((double)details[iDetail].Number);

                    //单价
                    row.CreateCell(iIndex++).SetCellValue((double)Math.Round(details[iDetail].Price, 4));

                    //小计(未优惠前，含附属品)
                    row.CreateCell(iIndex++).SetCellValue((double)Math.Round(details[iDetail].Amount, 4));

                    // Order-level amounts are rounded to 2 decimals, while detail price and amount
                    // use 4. A null discount, paid or unpaid value is written as 0. Only the
                    // contact text before the first space is kept, so "A B" becomes "A".
                    if (bIsFirst)
                    {
                        //市场价
                        row.CreateCell(iIndex++).SetCellValue((double)Math.Round(order.MarketAmount, 2));

                        //优惠金额
                        row.CreateCell(iIndex++).SetCellValue((double)Math.Round(order.Discount.HasValue ? order.Discount.Value : 0, 2));

                        //小计(优惠后，含附属品)
                        row.CreateCell(iIndex++).SetCellValue((double)Math.Round(order.Amount, 2));

                        //交款
                        row.CreateCell(iIndex++).SetCellValue((double)Math.Round(order.Paid.HasValue ? order.Paid.Value : 0, 2));

                        //欠款
                        row.CreateCell(iIndex++).SetCellValue((double)Math.Round(order.Unpaid.HasValue ? order.Unpaid.Value : 0, 2));

                        //联系人
                        row.CreateCell(iIndex++).SetCellValue(string.IsNullOrEmpty(order.Contact) ? "" : order.Contact.Split(' ')[0]);

                        //账龄
                        row.CreateCell(iIndex++).SetCellValue(order.OrderAging);
                    }
                    else
                    {
                        //市场价
                        row.CreateCell(iIndex++);

                        //优惠金额
                        row.CreateCell(iIndex++);

                        //小计(优惠后，含附属品)
                        row.CreateCell(iIndex++);

                        //交款
                        row.CreateCell(iIndex++);

                        //欠款
                        row.CreateCell(iIndex++);

                        //联系人
                        row.CreateCell(iIndex++);

                        //账龄
                        row.CreateCell(iIndex++);
                    }

                    // The bordered style is applied after all cells of the row exist.
                    SetEntireRowCellStyle(row, cellStyle2);
                }

                // Only orders spanning several rows are merged. The merged columns are the
                // customer, date and order number, plus the seven order-level columns from market
                // amount to aging. With the customer column these are 0, 1, 2 and 11 to 17.
                if (details.Count > 1)
                {
                    //合并单元格
                    if (string.IsNullOrEmpty(sCustomerNo))
                    {
                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 0, 0));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 1, 1));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 2, 2));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 11, 11));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 12, 12));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 13, 13));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 14, 14));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 15, 15));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 16, 16));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 17, 17));
                    }
                    else
                    {
                        // Without the customer column everything is one to the left: date 0, order
                        // number 1, and market amount to aging at 10 to 16.
                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 0, 0));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 1, 1));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 10, 10));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 11, 11));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 12, 12));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 13, 13));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 14, 14));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 15, 15));

                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(beginIndex, endIndex, 16, 16));
                    }
                }
            }

            //添加合计行
            var footerRow = sheet1.CreateRow(index++);
            // Columns before the totals get empty strings, so the footer's border style covers
            // them too.
            footerRow.CreateCell(0).SetCellValue("合计：");
            footerRow.CreateCell(1).SetCellValue("");
            footerRow.CreateCell(2).SetCellValue("");
            footerRow.CreateCell(3).SetCellValue("");
            footerRow.CreateCell(4).SetCellValue("");
            footerRow.CreateCell(5).SetCellValue("");
            footerRow.CreateCell(6).SetCellValue("");
            footerRow.CreateCell(7).SetCellValue("");
            footerRow.CreateCell(8).SetCellValue("");
            footerRow.CreateCell(9).SetCellValue("");

            // iIndex2 is the column of the first total (market amount): 11 with the customer
            // column, 10 without it. The extra blank at column 10 fills the gap in the customer
            // layout.
            var iIndex2 = 0;
            if (string.IsNullOrEmpty(sCustomerNo))
            {
                footerRow.CreateCell(10).SetCellValue("");
                iIndex2 = 11;
            }
            else
            {
                iIndex2 = 10;
            }

            // With no orders, endRow equals beginRow - 1, so literal zeros are written instead of
            // SUM formulas.
            if (data.Orders.Count > 0)
            {
                // The letters name the five order-level money columns. With the customer column
                // they are L to P (indexes 11 to 15); without it, K to O. Example: beginRow 10 and
                // endRow 13 give SUM(L10:L13) under market amount.
                var hasCustomer = string.IsNullOrEmpty(sCustomerNo);

                footerRow.CreateCell(iIndex2++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", hasCustomer ? "L" : "K", beginRow, endRow));
                footerRow.CreateCell(iIndex2++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", hasCustomer ? "M" : "L", beginRow, endRow));
                footerRow.CreateCell(iIndex2++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", hasCustomer ? "N" : "M", beginRow, endRow));
                footerRow.CreateCell(iIndex2++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", hasCustomer ? "O" : "N", beginRow, endRow));
                footerRow.CreateCell(iIndex2++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", hasCustomer ? "P" : "O", beginRow, endRow));

                //联系人
                footerRow.CreateCell(iIndex2++).SetCellValue("");

                //账龄
                footerRow.CreateCell(iIndex2++).SetCellValue("");
            }
            else
            {
                // Each zero fills one of the same five total columns that the formulas would have
                // used.
                footerRow.CreateCell(iIndex2++).SetCellValue(Math.Round(0d, 2));
                footerRow.CreateCell(iIndex2++).SetCellValue(Math.Round(0d, 2));
                footerRow.CreateCell(iIndex2++).SetCellValue(Math.Round(0d, 2));
                footerRow.CreateCell(iIndex2++).SetCellValue(Math.Round(0d, 2));
                footerRow.CreateCell(iIndex2++).SetCellValue(Math.Round(0d, 2));

                //联系人
                footerRow.CreateCell(iIndex2++).SetCellValue("");

                //账龄
                footerRow.CreateCell(iIndex2++).SetCellValue("");
            }

            // The footer style copies the bold font from cellStyle and adds the same thin borders
            // as the data rows.
            var cellStyle3 = workbook.CreateCellStyle();
            cellStyle3.CloneStyleFrom(cellStyle);
            cellStyle3.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle3.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle3.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle3.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            SetEntireRowCellStyle(footerRow, cellStyle3);

            //设置下载时客户端Excel的名称
            var strFileName = string.Format("账龄表{0}.xls", "");
            // The buffered response is cleared and marked as an attachment before the workbook is
            // written, so the browser saves the file under the given name.
            Response.Clear();
            Response.ContentType = "application/ms-excel";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + strFileName);

            //保存Excel文件
            workbook.Write(ms);
            //设置文件读取指针到流的起始位置
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            //返回一个文件类型 Stream为输出类型 application/ms-excel为内容的类型
            return File(ms, "application/ms-excel");
        }

        /// <summary>
        /// Format the order information based on the login user's permission
        /// if login user doesn't have the permission, amount related information will be set to 0
        /// </summary>
        /// <param name="order">Order information which needs checking</param>
        public void FormatOrderAmount(OrderInfo order)
        {
            // The permission is read from the login user on every call. Without it, the order's
            // totals and each detail's price and amount are set to zero, and the History and
            // Payment texts are cleared, all in place on the passed object. With the permission,
            // nothing changes.
            if (!GetLoginUser().PermissionList.Contains(PT_PermissionType.P4_订单成本核算))
            {
                order.Amount = 0;
                order.Discount = 0;
                order.MarketAmount = 0;
                order.Paid = 0;
                order.Unpaid = 0;
                order.History = string.Empty;
                order.Payment = string.Empty;

                foreach (var od in order.OrderDetails)
                {
                    od.Amount = 0;
                    od.Price = 0;
                }
            }
        }

        /// <summary>
        /// Format the order information based on the login user's permission
        /// if login user doesn't have the permission, amount related information will be set to 0
        /// </summary>
        /// <param name="order">Order information which needs checking</param>
        public void FormatOrderAmount(PrintDeliveryModel order, bool hasPermission)
        {
            // This overload takes the permission result from the caller instead of reading it from
            // the login user. It zeroes the delivery model's totals and each order's price and
            // amount, and leaves text fields untouched.
            if (!hasPermission)
            {
                order.TotalAmount = 0;
                order.TotalDiscount = 0;
                order.TotalPaid = 0;
                order.TotalUnpaid = 0;
                order.TotalMarketAmount = 0;

                foreach (var od in order.Orders)
                {
                    od.Amount = 0;
                    od.Price = 0;
                }
            }
        }

        /// <summary>
        /// The order number is passed straight to the view through ViewBag; no order is loaded
        /// here.
        /// </summary>
        public ActionResult OrderDetailInfo(string orderNo)
        {
            ViewBag.OrderNo = orderNo;
            return View();
        }

        [Permission(PermissionNo = "P0409")]
        public ActionResult OrderReceipts(string sBeginDate, string sEndDate, string sCustomerNo,
            string sCustomerName, string sPaymentType, string sUserName, string page)
        {
            // This lists payment receipts for a date range, one page at a time, along with the
            // total paid across all matching records.
            var model = new OrderReceiptsModel();

            // The payment type and customer drop-downs are filled on every request, whatever the
            // filters.
            model.DdlPaymentType = PaymentTypeDdl;
            model.DdlCustomer = BindCustomerDdl();

            if (string.IsNullOrEmpty(sBeginDate))
            {
                // An empty start date defaults to two days before today, for example two days back
                // in yyyy-MM-dd form. ViewBag is set only for a defaulted date, so the view can
                // show the value that was actually used.
                sBeginDate = DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd");
                ViewBag.sBeginDate = sBeginDate;
            }

            if (string.IsNullOrEmpty(sEndDate))
            {
                // An empty end date defaults to today.
                sEndDate = DateTime.Now.ToString("yyyy-MM-dd");
                ViewBag.sEndDate = sEndDate;
            }

            var pagerConfig = GetPagerConfig(page);

            // Every filter value, including the defaulted dates, is stored here with its parameter
            // name so the model carries the full filter state.
            model.RouterDirectory.Add("sBeginDate", sBeginDate);
            model.RouterDirectory.Add("sEndDate", sEndDate);
            model.RouterDirectory.Add("sCustomerName", sCustomerName);
            model.RouterDirectory.Add("sPaymentType", sPaymentType);
            model.RouterDirectory.Add("sCustomerNo", sCustomerNo);
            model.RouterDirectory.Add("sUserName", sUserName);

            // Both the count and the sum below run over this query, so they cover every matching
            // receipt, not just the current page.
            var source = getOrderPaymentQuery(sBeginDate, sEndDate, sCustomerNo, sPaymentType, sUserName, sCustomerName);

            pagerConfig.TotalRecord = source.Count();
            // Sum runs only when at least one record matches. Otherwise TotalPaid keeps the value
            // the model gives it.
            if (pagerConfig.TotalRecord > 0)
            {
                model.TotalPaid = source.Sum(a => a.Amount);
            }

            // CurrentPage is treated as one-based. For example, page 3 with a page size of 20
            // skips 40 records and takes the next 20.
            var iStart = (pagerConfig.CurrentPage - 1) * pagerConfig.PageSize;
            var query = source.Skip(iStart).Take(pagerConfig.PageSize);

            model.Payments = query.ToList();
            model.PagerConfig = pagerConfig;

            return View(model);
        }
    }
}
