/*
 * Builds a delivery note as an .xls workbook with NPOI for a comma-separated list of order numbers
 * and sends it as a download. It loads every detail row of those orders, then writes a title block
 * from company settings and from the first row's order, and a table whose optional columns follow
 * the company's print switches. After the table come a totals row summed once per order, an
 * optional memo row and a receipt line. fieldCount sets how many columns each merged full-width
 * row spans, so it must be settled before the first merge.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using NPOI.SS.UserModel;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Common;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// 匯出出貨單Excel
        /// </summary>
        public ActionResult PrintDeliveryExcel(string OrderNos)
        {
            bool hasPermission = GetLoginUser().PermissionList.Contains(PT_PermissionType.P1_客户订单_订单金额显示);
            
            //Nos用來比對工單號
            var orderNos = OrderNos.Substring(0, OrderNos.Length).Split(',');
            
            // Contains on the array becomes an SQL IN list. The rows are then read once, and their
            // Order, Material and PriceUnit navigations are reached later through each detail.
            var Delivery = new Models.PrintDeliveryModel()
            {
                Orders = Context.OrderDetail.Where(m => orderNos.Contains(m.OrderNo)).ToList(),
            };
            // With no matching details the request ends in 404 before any workbook is built. This
            // also guarantees that Orders[0], used for the header rows below, exists.
            if (!Delivery.Orders.Any())
            {
                return HttpNotFound();
            }
            var c = GetCompanySettings();

            var fileName = "出貨單";

            //Excel文件實例
            NPOI.HSSF.UserModel.HSSFWorkbook workbook = new NPOI.HSSF.UserModel.HSSFWorkbook();
            MemoryStream ms = new MemoryStream();

            //Excel工作表實例
            NPOI.SS.UserModel.ISheet sheet = workbook.CreateSheet(fileName);

            //標題欄位
            List<string> headers = new List<string>();
            List<int> widths = new List<int>();

            // Starts at 4 for the fixed name, quantity, unit price and amount columns. Each
            // optional column except the detail text adds one; with order number and memo switched
            // on it is 6, so merged rows span columns 0 to 5.
            int fieldCount = 4;

            if (c.PrintDeliveryOrderNo)
            {
                headers.Add("工單號");
                widths.Add(20);
                fieldCount++;
            }
            if (c.PrintDeliveryTransactionDate)
            {
                headers.Add("需求日");
                widths.Add(20);
                fieldCount++;
            }
            if (c.PrintDeliveryCategory)
            {
                headers.Add("類別");
                widths.Add(15);
                fieldCount++;
            }
            headers.Add("品名");
            widths.Add(20);
            if (c.PrintDeliveryDetail)
            {
                headers.Add("細項內容");
                widths.Add(60);
            }
            if (c.PrintDeliveryMaterial)
            {
                headers.Add("材質");
                widths.Add(20);
                fieldCount++;
            }
            if (c.PrintDeliveryUnit)
            {
                headers.Add("單位");
                widths.Add(8);
                fieldCount++;
            }
            headers.Add("數量");
            widths.Add(8);
            headers.Add("單價");
            widths.Add(10);
            headers.Add("金額");
            widths.Add(12);
            if (c.PrintDeliveryMemo)
            {
                headers.Add("內部備註");
                widths.Add(20);
                fieldCount++;
            }

            //標題字型
            var fontSize = short.Parse(c.PrintCommonFontSize.Trim().Replace("pt", ""));
            NPOI.SS.UserModel.IFont normalFont = workbook.CreateFont();
            normalFont.FontHeightInPoints = fontSize;
            NPOI.SS.UserModel.ICellStyle normal_style = workbook.CreateCellStyle();
            normal_style.SetFont(normalFont);

            int rowIndex = 0;

            // The title row is merged across the table width before it is written; its cell keeps
            // the bold 16pt style set below.
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex, rowIndex, 0, fieldCount - 1));

            var title_style = workbook.CreateCellStyle();
            var title_style_Font = workbook.CreateFont();
            title_style_Font.Boldweight = (short)FontBoldWeight.Bold;
            title_style_Font.FontHeightInPoints = (short)16;
            title_style.SetFont(title_style_Font);

            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue(c.CompanyNameOnReport + " 出 貨 單");
            sheet.GetRow(rowIndex - 1).HeightInPoints = 24;
            sheet.GetRow(rowIndex - 1).GetCell(0).CellStyle = title_style;

            // The contact phone comes from the first order's user: mobile first, then office
            // phone. The company's phone and fax text is used when the switch is off, the user or
            // employee is missing, or both numbers are empty.
            if (c.PrintDeliveryShowPersonalPhone && Delivery.Orders[0].Order.User != null && Delivery.Orders[0].Order.User.Employee != null)
            {
                Delivery.Phone = Delivery.Orders[0].Order.User.Employee.Mobile;
                if (String.IsNullOrEmpty(Delivery.Phone)) { Delivery.Phone = Delivery.Orders[0].Order.User.Employee.OfficePhone; }
            }
            if (String.IsNullOrEmpty(Delivery.Phone)) { Delivery.Phone = c.PhoneFaxOnReport; }

            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue($"{c.AddressOnReport}　Tel：{Delivery.Phone}");
            SetExcelRowStyle(sheet.GetRow(rowIndex - 1), fieldCount, normal_style);
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex - 1, rowIndex - 1, 0, fieldCount - 1));

            var order_style = workbook.CreateCellStyle();
            order_style.SetFont(normalFont);
            order_style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;

            // Payment terms, customer, contact and delivery address all come from the first
            // detail's order. When several orders are exported together, only that order's values
            // appear.
            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue($"製表時間：{DateTime.Now.ToString("yyyy/MM/dd")}　付款條件：{Delivery.Orders[0].Order.DeliveryType}");
            SetExcelRowStyle(sheet.GetRow(rowIndex - 1), fieldCount, normal_style);
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex - 1, rowIndex - 1, 0, fieldCount - 1));

            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue($"客戶名稱：{Delivery.Orders[0].Order.Customer.CustomerShortName}　　聯絡人：{Delivery.Orders[0].Order.Contact}");
            SetExcelRowStyle(sheet.GetRow(rowIndex - 1), fieldCount, normal_style);
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex - 1, rowIndex - 1, 0, fieldCount - 1));

            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue($"送貨地址：{Delivery.Orders[0].Order.DeliveryAddress}");
            SetExcelRowStyle(sheet.GetRow(rowIndex - 1), fieldCount, normal_style);
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex - 1, rowIndex - 1, 0, fieldCount - 1));

            //寫入表格標題
            string NPFW = string.Join(",", headers);
            // The headers are joined with commas and the comma is passed as the separator, so a
            // header text must not itself contain a comma.
            CreateExcelTableHeader(workbook, sheet, rowIndex++, NPFW, ',', widths, false, fontSize);

            //資料列style
            var rowStyle = workbook.CreateCellStyle();
            rowStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            rowStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            rowStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            rowStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            rowStyle.WrapText = true;
            rowStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Bottom;
            rowStyle.SetFont(normalFont);

            NPOI.SS.UserModel.ICellStyle tlRowStyle = workbook.CreateCellStyle();
            tlRowStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            tlRowStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            tlRowStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            tlRowStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            tlRowStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Bottom;
            tlRowStyle.SetFont(normalFont);

            //寫入表格列資料
            foreach (var item in Delivery.Orders)
            {
                var r = sheet.CreateRow(rowIndex++);
                int i = 0;

                if (c.PrintDeliveryOrderNo)
                { r.CreateCell(i++).SetCellValue(item.OrderNo); }
                if (c.PrintDeliveryTransactionDate)
                { r.CreateCell(i++).SetCellValue(item.Order.TransactionDate.ToString("yyyy/MM/dd")); }
                if (c.PrintDeliveryCategory)
                { r.CreateCell(i++).SetCellValue(item.Category); }
                r.CreateCell(i++).SetCellValue(item.OrderName);
                if (c.PrintDeliveryDetail)
                { r.CreateCell(i++).SetCellValue(item.DetailText); }
                if (c.PrintDeliveryMaterial)
                { r.CreateCell(i++).SetCellValue(item.Material == null ? "" : item.Material.Name); }
                if (c.PrintDeliveryUnit)
                { r.CreateCell(i++).SetCellValue(item.PriceUnit == null ? "" : item.PriceUnit.Name); }
                r.CreateCell(i++).SetCellValue(NFormat.Fix0or2Decimal(item.Number));
                r.CreateCell(i++).SetCellValue(NFormat.Fix2or4Decimal(item.Price));
                // The custom format rounds the amount to a whole number and separates digit groups
                // with spaces.
                r.CreateCell(i++).SetCellValue($"{item.Amount:### ### ### ### ###}");
                if (c.PrintDeliveryMemo)
                { r.CreateCell(i++).SetCellValue(item.Memo); }
                SetEntireRowCellStyle(r, rowStyle);
            }

            //加總項目
            var group = Delivery.Orders.GroupBy(m => m.OrderNo);

            Delivery.TotalDiscount = group.Sum(m => m.First().Order.Discount ?? 0);
            Delivery.TotalMarketAmount = group.Sum(m => m.First().Order.MarketAmount);
            Delivery.TotalAmount = group.Sum(m => m.First().Order.Amount);
            // A null Discount or Paid counts as 0, and the unpaid amount is derived after both
            // sums exist.
            Delivery.TotalPaid = group.Sum(m => m.First().Order.Paid ?? 0);
            Delivery.TotalUnpaid = Delivery.TotalAmount - Delivery.TotalPaid;
            Delivery.FeeDelivery = group.Sum(m => m.First().Order.FeeDelivery);
            Delivery.FeeDesign = group.Sum(m => m.First().Order.FeeDesign);
            Delivery.FeeInstallation = group.Sum(m => m.First().Order.FeeInstallation);
            Delivery.FeeOther = group.Sum(m => m.First().Order.FeeOther);
            Delivery.FeeTax = group.Sum(m => m.First().Order.FeeTax);
            // Only orders with a memo appear, each as its order number followed by the memo, and
            // the entries are joined by commas.
            Delivery.OrderMemo = string.Join(",", group.Where(m => m.First().Order.Memo != null).Select(m => $"{m.First().OrderNo} {m.First().Order.Memo}"));

            // Each extra fee is listed only when it is above zero. The discount is left blank when
            // zero; otherwise it is printed with a trailing minus sign.
            sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue($"額外服務：{(Delivery.FeeInstallation > 0 ? $"安裝：{Delivery.FeeInstallation}   " : "")}{(Delivery.FeeDelivery > 0 ? $"外送：{Delivery.FeeDelivery}   " : "")}{(Delivery.FeeDesign > 0 ? $"設計：{Delivery.FeeDesign}   " : "")}{(Delivery.FeeOther > 0 ? $"其他：{Delivery.FeeOther}   " : "")}{(Delivery.FeeTax > 0 ? $"稅額：{Delivery.FeeTax}" : "")}/　總牌價：{Delivery.TotalMarketAmount:### ### ### ### ###}　總折扣：　　{(Delivery.TotalDiscount == 0 ? "" : string.Format("{0:### ### ### ### ###}-", Delivery.TotalDiscount))}　總金額：{Delivery.TotalAmount:### ### ### ### ###}　已付款：{Delivery.TotalPaid:### ### ### ### ###}　未付款：{Delivery.TotalUnpaid:### ### ### ### ###}");
            SetEntireRowCellStyle(sheet.GetRow(rowIndex - 1), tlRowStyle, fieldCount);
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex - 1, rowIndex - 1, 0, fieldCount - 1));

            if (c.PrintDeliveryOrderMemo)
            {
                sheet.CreateRow(rowIndex++).CreateCell(0).SetCellValue($"其他備註：{Delivery.OrderMemo}");
                SetEntireRowCellStyle(sheet.GetRow(rowIndex - 1), tlRowStyle, fieldCount);
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex - 1, rowIndex - 1, 0, fieldCount - 1));
            }

            // An 8pt empty row puts half a line of space between the totals and the receipt line.
            sheet.CreateRow(rowIndex++);
            sheet.GetRow(rowIndex - 1).HeightInPoints = 8;//貨運資訊與收領下間隔半行
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex - 1, rowIndex - 1, 0, fieldCount - 1));

            var r1 = sheet.CreateRow(rowIndex++);
            int j = 0;
            r1.CreateCell(j++).SetCellValue("　　　　　　　　　　　　客戶收領");
            SetExcelRowStyle(sheet.GetRow(rowIndex - 1), fieldCount, normal_style);
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex - 1, rowIndex - 1, 0, fieldCount - 1));

            // The timestamp down to the second keeps names apart for exports made at different
            // times.
            var serverFileName = $"garsavel_{fileName}_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}.xls";

            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + serverFileName);

            // Write leaves the stream at its end. Seeking back to 0 lets the File result read the
            // workbook from the start; without it the download would be empty.
            workbook.Write(ms);
            ms.Seek(0, SeekOrigin.Begin);

            return File(ms, "application/vnd.ms-excel");
        }
    }
}
