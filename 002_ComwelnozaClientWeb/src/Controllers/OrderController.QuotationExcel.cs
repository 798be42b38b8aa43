/*
 * Produces a quotation spreadsheet and serves the order cost list with its two cost actions.
 * PrintQuotationExcel loads the detail rows of the requested quotations and builds an HSSF
 * workbook whose optional columns follow the PrintDelivery settings. It writes title, address,
 * date and customer rows merged across the table width, then one row per detail and a totals row,
 * and sends the file as a download. The header list, the width list, the cells of each row and
 * TitleMerge must stay in step, because the same settings decide each of them. The two cost
 * actions call database functions whose outputs are scaled from hundredths.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using MvcPager;
using Com._welnoza.ClientWeb.Utilities;
using System.Runtime.CompilerServices;
using System.Data.Entity;
using System.IO;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionResult PrintQuotationExcel(string Ids)
        {
            // Ids holds comma-separated quotation ids. Convert.ToInt32 throws on any non-numeric
            // entry, as in "3,abc".
            List<int> NoS = Ids.Substring(0, Ids.Length).Split(',').Select(t => Convert.ToInt32(t)).ToList();
            PrintQuotationModel printQuotation = new PrintQuotationModel();
            // Rows from every listed quotation go into one sheet. The header rows below use only
            // the quotation of the first row.
            printQuotation.Orders = Context.QuotationDetail.Where(t => NoS.Contains(t.QuotationId)).ToList();
            // When no rows match, the action returns 404 before any workbook is built.
            if (!printQuotation.Orders.Any())
            {
                return HttpNotFound();
            }
            var CompanySetting = GetCompanySettings();
            string FileName = "訂單表";
            var workbook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();
            var sheet = workbook.CreateSheet(FileName);
            List<string> Header = new List<string>();
            List<int> HeaderLength = new List<int>();
            // TitleMerge counts the table columns: five fixed ones plus one for each enabled
            // optional setting, so it ranges from 5 to 9. It also sets how far the title rows
            // merge. For example, with category and memo enabled it is 7, and the merge spans
            // columns 0 to 6.
            int TitleMerge = 5;
            Header.Add("項次");
            if (CompanySetting.PrintDeliveryCategory)
            {
                Header.Add("分類");
                // HeaderLength entries are paired with Header entries by position. With category
                // on, the first three headers get widths 15, 20 and 60. With it off, the first two
                // get 20 and 60.
                HeaderLength.Add(15);
                TitleMerge++;
            }
            HeaderLength.Add(20);
            Header.Add("品項名稱");
            HeaderLength.Add(60);
            if (CompanySetting.PrintDeliveryMaterial)
            {
                Header.Add("材質");
                HeaderLength.Add(20);
                TitleMerge++;
            }
            if (CompanySetting.PrintDeliveryUnit)
            {
                Header.Add("單位");
                HeaderLength.Add(8);
                TitleMerge++;
            }
            Header.Add("數量");
            HeaderLength.Add(8);
            Header.Add("單價");
            HeaderLength.Add(10);
            Header.Add("金額");
            HeaderLength.Add(12);
            if (CompanySetting.PrintDeliveryMemo)
            {
                Header.Add("備註");
                HeaderLength.Add(20);
                TitleMerge++;
            }
            // PrintCommonFontSize is text such as "10pt". The "pt" is stripped and the rest is
            // parsed, and short.Parse throws on anything that is not a number.
            short commonFontSize = short.Parse(CompanySetting.PrintCommonFontSize.Trim().Replace("pt", ""));
            IFont font = workbook.CreateFont();
            font.FontHeightInPoints = commonFontSize;
            ICellStyle commonStyle = workbook.CreateCellStyle();
            commonStyle.SetFont(font);
            int currenRowt = 0;

            // Row 0 holds the report title in bold 16 point, merged across every table column.
            sheet.AddMergedRegion(new CellRangeAddress(currenRowt, currenRowt, 0, TitleMerge - 1));
            var titleStyle = workbook.CreateCellStyle();
            var titleFont = workbook.CreateFont();
            titleFont.Boldweight = (short)FontBoldWeight.Bold;
            titleFont.FontHeightInPoints = (short)16;
            titleStyle.SetFont(titleFont);
            sheet.CreateRow(currenRowt++).CreateCell(0).SetCellValue(CompanySetting.CompanyNameOnReport + "  訂單資訊");
            sheet.GetRow(currenRowt - 1).HeightInPoints = 24;
            sheet.GetRow(currenRowt - 1).GetCell(0).CellStyle = titleStyle;
            sheet.CreateRow(currenRowt++).CreateCell(0).SetCellValue(string.Format("地址：{0}     電話傳真：（電）{1}", CompanySetting.AddressOnReport, CompanySetting.PhoneFaxOnReport));
            SetExcelRowStyle(sheet.GetRow(currenRowt - 1), TitleMerge, commonStyle);
            sheet.AddMergedRegion(new CellRangeAddress(currenRowt - 1, currenRowt - 1, 0, TitleMerge - 1));

            var DateStyle = workbook.CreateCellStyle();
            DateStyle.SetFont(commonStyle.GetFont(workbook));
            DateStyle.BorderBottom = BorderStyle.Thin;
            // The date line uses the QuotationDate of the first row's quotation, formatted as
            // yyyy-MM-dd.
            sheet.CreateRow(currenRowt++).CreateCell(0).SetCellValue(string.Format("訂單日期：{0}", printQuotation.Orders[0].Quotation.QuotationDate.ToString("yyyy-MM-dd")));
            SetExcelRowStyle(sheet.GetRow(currenRowt - 1), TitleMerge, commonStyle);
            sheet.AddMergedRegion(new CellRangeAddress(currenRowt - 1, currenRowt - 1, 0, TitleMerge - 1));
            // The customer shown is the linked customer's short name when the quotation has a
            // customer record. Otherwise it is the free-text CustomerName saved for a new
            // customer.
            sheet.CreateRow(currenRowt++).CreateCell(0).SetCellValue(string.Format("客戶：{0}       聯絡人：{1}", printQuotation.Orders[0].Quotation.Customer == null ? printQuotation.Orders[0].Quotation.CustomerName : printQuotation.Orders[0].Quotation.Customer.CustomerShortName, printQuotation.Orders[0].Quotation.Contact));
            SetExcelRowStyle(sheet.GetRow(currenRowt - 1), TitleMerge, commonStyle);
            sheet.AddMergedRegion(new CellRangeAddress(currenRowt - 1, currenRowt - 1, 0, TitleMerge - 1));
            string joinStrHeader = string.Join(",", Header);
            // The header texts are passed as one comma-joined string together with ',' as the
            // separator, so no header text can contain a comma.
            CreateExcelTableHeader(workbook, sheet, currenRowt++, joinStrHeader, ',', HeaderLength, false, commonFontSize);
            var orderStyle = workbook.CreateCellStyle();
            orderStyle.BorderTop = orderStyle.BorderRight = orderStyle.BorderBottom = orderStyle.BorderLeft = BorderStyle.Thin;
            orderStyle.WrapText = true;
            orderStyle.VerticalAlignment = VerticalAlignment.Center;
            orderStyle.SetFont(commonStyle.GetFont(workbook));
            var summaryStyle = workbook.CreateCellStyle();
            summaryStyle.BorderTop = summaryStyle.BorderRight = summaryStyle.BorderBottom = summaryStyle.BorderLeft = BorderStyle.Thin;
            summaryStyle.VerticalAlignment = VerticalAlignment.Center;
            summaryStyle.SetFont(commonStyle.GetFont(workbook));
            // Cells follow the same order as Header, and count3 advances only for enabled columns,
            // so each value lands under its own header. The first column, headed 項次, holds
            // QuotationName.
            foreach (var item in printQuotation.Orders)
            {
                var row = sheet.CreateRow(currenRowt++);
                int count3 = 0;
                row.CreateCell(count3++).SetCellValue(item.QuotationName);
                if (CompanySetting.PrintDeliveryCategory)
                {
                    row.CreateCell(count3++).SetCellValue(item.Category);
                }
                row.CreateCell(count3++).SetCellValue(item.DetailText);
                if (CompanySetting.PrintDeliveryMaterial)
                {
                    row.CreateCell(count3++).SetCellValue(item.Material == null ? "" : item.Material.Name);
                }
                if (CompanySetting.PrintDeliveryUnit)
                {
                    row.CreateCell(count3++).SetCellValue(item.PriceUnit == null ? "" : item.PriceUnit.Name);
                }
                row.CreateCell(count3++).SetCellValue(item.Number.Fix0or2Decimal());
                row.CreateCell(count3++).SetCellValue(item.Price.Fix2or4Decimal());
                // Amount is written as text with a "$" prefix, so the spreadsheet stores a string,
                // not a number.
                row.CreateCell(count3++).SetCellValue("$" + item.Amount);
                if (CompanySetting.PrintDeliveryMemo)
                {
                    row.CreateCell(count3++).SetCellValue(item.Memo);
                }
                SetEntireRowCellStyle(row, orderStyle);
            }

            // Grouping by QuotationId lets each quotation's header values count once, even when
            // that quotation has several rows.
            var orders = from order in printQuotation.Orders
                         group order by order.QuotationId;

            // For each quotation the discount is its MarketAmount minus the sum of its row
            // amounts, and these are added across quotations. For example, MarketAmount 1000 with
            // rows of 300 and 600 gives 100.
            printQuotation.TotalDiscount = orders.Sum(t => t.First().Quotation.MarketAmount - t.Sum(e => e.Amount));
            printQuotation.TotalMarketAmount = orders.Sum(t => t.First().Quotation.MarketAmount);
            printQuotation.TotalAmount = orders.Sum(t => t.Sum(e => e.Amount));
            // The fees are nullable. Sum skips null values and gives 0 when every fee is null.
            printQuotation.FeeDelivery = orders.Sum(t => t.First().Quotation.FeeDelivery);
            printQuotation.FeeDesign = orders.Sum(t => t.First().Quotation.FeeDesign);
            printQuotation.FeeInstallation = orders.Sum(t => t.First().Quotation.FeeInstallation);
            printQuotation.FeeOther = orders.Sum(t => t.First().Quotation.FeeOther);
            // Each quotation's row memos are joined with no separator, and quotations without memo
            // text are dropped. The rest are joined with ';', so memos "a" and "b" in one
            // quotation and "c" in another give "ab;c".
            printQuotation.OrderMemo = string.Join(";", orders.Where(t => !string.IsNullOrEmpty(string.Concat(t.Select(e => e.Memo)))).Select(t => string.Concat(t.Select(e => e.Memo))));
            var SummaryRow = sheet.CreateRow(currenRowt++);
            // Each fee prints only when it is above 0, and the discount only when it is non-zero.
            // The market total and the final total always print.
            SummaryRow.CreateCell(0).SetCellValue(string.Format("{0}{1}{2}{3}金額：{4}{5}總金額：{6} ", (printQuotation.FeeInstallation > 0 ? string.Format("設置費：${0} ", printQuotation.FeeInstallation) : ""), (printQuotation.FeeDelivery > 0 ? string.Format("運送費：${0} ", printQuotation.FeeDelivery) : ""), (printQuotation.FeeDesign > 0 ? string.Format("設計費：${0} ", printQuotation.FeeDesign) : ""), (printQuotation.FeeOther > 0 ? string.Format("其它費：${0} ", printQuotation.FeeOther) : ""), string.Format("${0}", printQuotation.TotalMarketAmount), printQuotation.TotalDiscount == 0 ? "" : string.Format(" 折讓：${0} ", printQuotation.TotalDiscount), string.Format("${0}", printQuotation.TotalAmount)));
            SetEntireRowCellStyle(sheet.GetRow(currenRowt - 1), summaryStyle, TitleMerge);
            sheet.AddMergedRegion(new CellRangeAddress(currenRowt - 1, currenRowt - 1, 0, TitleMerge - 1));
            // The memo row is added only when PrintDeliveryOrderMemo is set, and it always follows
            // the totals row.
            if(CompanySetting.PrintDeliveryOrderMemo)
            {
                sheet.CreateRow(currenRowt++).CreateCell(0).SetCellValue("備註：" + printQuotation.OrderMemo);
                SetEntireRowCellStyle(sheet.GetRow(currenRowt - 1), summaryStyle,TitleMerge);
                sheet.AddMergedRegion(new CellRangeAddress(currenRowt - 1, currenRowt - 1, 0, TitleMerge - 1));
            }
            
            // The download name is the sheet name followed by a yyyyMMddHHmmss timestamp and
            // ".xls".
            string encodedFileName = string.Format("{0}_{1}.xls", FileName, DateTime.Now.ToString("yyyyMMddHHmmss"));

            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel";
            // File(ms, type) below gets no download name, so this header supplies the attachment
            // file name.
            Response.AppendHeader("Content-Disposition", @"attachment;filename=" + encodedFileName);

            workbook.Write(ms);
            // The stream is rewound after writing, because otherwise the result would be read from
            // the end of the stream.
            ms.Seek(0, SeekOrigin.Begin);
            return File(ms, "application/vnd.ms-excel");
        }

        [Permission(PermissionNo = "P0407")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionResult OrderCost(DateTime? BeginDate, DateTime? EndDate, bool? EditModel, string Key, string page)
        {
            OrderCostList model = new OrderCostList();
            // Missing dates default to a range from one month ago to today, both taken at
            // midnight.
            if (!BeginDate.HasValue)
                BeginDate = DateTime.Now.Date.AddMonths(-1);
            if (!EndDate.HasValue)
                EndDate = DateTime.Now.Date;
            model.BeginDate = BeginDate.Value.ToString("yyyy-MM-dd");
            model.EndDate = EndDate.Value.ToString("yyyy-MM-dd");
            model.EditModel = EditModel == null ? false : EditModel.Value;
            PagerConfig pagerConfig = GetPagerConfig(page);
            // PageSize is set to 50, whatever value the pager config holds.
            pagerConfig.PageSize = 50;
            // The filters go into RouterDirectory so that pager links keep them.
            model.RouterDirectory.Add("BeginDate", BeginDate.Value.ToString("yyyy-MM-dd"));
            model.RouterDirectory.Add("EndDate", EndDate.Value.ToString("yyyy-MM-dd"));
            model.RouterDirectory.Add("EditModel", model.EditModel);
            // All rows for the date range and Key are loaded, counted and then paged in memory.
            // EditModel is not passed to the query, only to the view and the route values.
            var DataList = Context.QueryOrderCost(BeginDate, EndDate, Key).ToList();
            pagerConfig.TotalRecord = DataList.Count();
            model.OrderCosts = DataList.ToPagedList(pagerConfig.CurrentPage, pagerConfig.PageSize);
            model.PagerConfig = pagerConfig;
            return View(model);
        }

        [Permission(PermissionNo = "P0407")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult UpdateOrderCost(string OrderNo, decimal? Cost, int Type, string Memo)
        {
            JsonResult json = new JsonResult();
            // This output parameter, named ResultFee, receives the result of the UpdateOrderCost
            // database function.
            ObjectParameter ResultCost = new ObjectParameter("ResultFee", typeof(decimal));
            Context.UpdateOrderCost(OrderNo, Cost, Memo, Type, ResultCost);
            Context.SaveChanges();
            // The output is in hundredths, so it is scaled and rounded to two decimals: 12345
            // becomes 123.45. A null output makes the cast throw.
            json.Data = new
            {
                Number = 0,
                Cost = Math.Round(((decimal)ResultCost.Value / 100m), 2)
            };
            return json;
        }

        [Permission(PermissionNo = "P0407")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult AutoGetOrderCost(string OrderNo, int Type)
        {
            JsonResult json = new JsonResult();
            ObjectParameter ResultCost = new ObjectParameter("ResultCost", typeof(decimal));
            ObjectParameter ResultFee = new ObjectParameter("ResultFee", typeof(decimal));
            ObjectParameter ResultUserName = new ObjectParameter("ResultUserName", typeof(string));
            // Three output parameters receive the cost, the fee and the user name for the order
            // and type.
            Context.AutoGetOrderCostFee(OrderNo, Type, ResultCost, ResultFee, ResultUserName);
            Context.SaveChanges();
            // A null cost is reported as Number 1, with no other values.
            if (ResultCost.Value == null)
            {
                json.Data = new
                {
                    Number = 1
                };
                return json;
            }
            // Cost and fee are scaled from hundredths as in UpdateOrderCost, so 5000 becomes
            // 50.00. A null user name becomes an empty string.
            json.Data = new
            {
                Number = 0,
                Cost = Math.Round(((decimal)ResultCost.Value / 100m), 2),
                Fee = Math.Round(((decimal)ResultFee.Value / 100m), 2),
                UserName = ResultUserName.Value == null ? "" : ResultUserName.Value.ToString()
            };
            return json;
        }
    }
}
