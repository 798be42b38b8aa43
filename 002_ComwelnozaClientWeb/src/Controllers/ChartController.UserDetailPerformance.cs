  /*
   * Serves a per-order report for one workflow, as a page and as an .xls download, through two
   * actions behind the same permission. Each action first fills in missing inputs. When the sT
   * pair lacks a bound and the sC pair does too, the sC pair defaults to the last month; when no
   * workflow is given, it defaults to number 3. Rows then come from GetUDPItems and step data from
   * QueryStep, both on a UDPModels whose list gives the count and amount totals. The export lays
   * that same model out with NPOI: a header row, one row per order detail with order-level cells
   * merged vertically, and a totals row of SUM formulas.
   */
  using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using NPOI.HSSF.UserModel;
using System.IO;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;


namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class ChartController : BaseController
    {
        /// <summary>
        /// Builds the page model, filling the dropdowns first because the workflow default below is
        /// read from DdlWorkFlow. ViewBag values are written only when a default replaces a missing
        /// argument, which carries the defaulted values back to the view.
        /// </summary>
        [Permission(PermissionNo = "P0605")]
        public ActionResult UserDetailPerformance(string sCBeginDate, string sCEndDate, string sTBeginDate, string sTEndDate, int? sPaymentStatus, int? sUserId, int? sWorkFlowNo)
        {

            
            var t = new UDPModels();

            t.DdlPaymentStatus = GetOrderPaymentStatusDdl();



            t.DdlWorkFlow = BindWorkFlowDdl();

            t.DdlUser = BindUserDdl("");

            // The sC pair is consulted only when the sT pair lacks a bound. If the sC pair also
            // lacks one, both sC ends are replaced, from one month before now to today. AddMonths
            // clamps the day, so on the 31st after a 30-day month the start is the 30th.
            if (string.IsNullOrEmpty(sTBeginDate) || string.IsNullOrEmpty(sTEndDate))
            {
                if (string.IsNullOrEmpty(sCBeginDate)|| string.IsNullOrEmpty(sCEndDate))
                {
                    var now = DateTime.Now;
                    now = now.AddMonths(-1);
                    ViewBag.sCBeginDate = sCBeginDate = now.ToString("yyyy-MM-dd");
                    now = DateTime.Now;
                    ViewBag.sCEndDate = sCEndDate = now.ToString("yyyy-MM-dd");
                }
                
            }
            if (!sWorkFlowNo.HasValue)
            {
                
                // The default is the dropdown entry whose value is the string "3". If the list has
                // no such entry, sWorkFlowNo stays null and the page gets an empty list.
                var t3 = t.DdlWorkFlow.FirstOrDefault(m => m.ItemValue == "3");
                if (t3 != null)
                {
                    sWorkFlowNo = int.Parse(t3.ItemValue);
                }
                // Set even when no default was found, in which case the view receives null.
                ViewBag.sWorkFlowNo = sWorkFlowNo;
            }

            // Without a workflow number no query runs, and the totals below come out as amount 0
            // and count 0.
            if (!sWorkFlowNo.HasValue)
            {
                t.List = new List<UDPItem>();
            }
            else
            {
                // The sT pair is passed before the sC pair, although this action's parameters list
                // sC first. The export passes them in the same order.
                t.List = GetUDPItems(sTBeginDate, sTEndDate, sCBeginDate, sCEndDate, sPaymentStatus, sUserId, sWorkFlowNo);
                // QueryStep takes the whole model after its list is loaded; the export reads
                // t.Steps and each item's StepUsers only after this call.
                QueryStep(t, sWorkFlowNo);
            }

            // TotalCount counts orders, not detail lines, so it differs from the export's data row
            // count when an order has several details.
            t.TotalAmount = t.List.Sum(m => m.Amount);
            t.TotalCount = t.List.Count();

           
            return View(t);
        }

        /// <summary>
        /// Rebuilds the page's model without the dropdowns and streams it as a single-sheet .xls
        /// workbook. Its parameters put sT before sC, which matters only to positional callers
        /// because MVC binds them by name.
        /// </summary>
        [Permission(PermissionNo = "P0605")]
        public ActionResult GetUserDetailPerformanceExcel(string sTBeginDate, string sTEndDate, string sCBeginDate, string sCEndDate, int? sPaymentStatus, int? sUserId, int? sWorkFlowNo)
        {
            // Same date default as the page, but nothing goes to ViewBag since no view is
            // rendered.
            if (string.IsNullOrEmpty(sTBeginDate) || string.IsNullOrEmpty(sTEndDate))
            {
                if (string.IsNullOrEmpty(sCBeginDate) || string.IsNullOrEmpty(sCEndDate))
                {
                    var now = DateTime.Now;
                    now = now.AddMonths(-1);
                    sCBeginDate = now.ToString("yyyy-MM-dd");
                    now = DateTime.Now;
                    sCEndDate = now.ToString("yyyy-MM-dd");
                }

            }
            WorkFlow workFlow = null;
            // Like the page, the export falls back to the active workflow numbered 3, so both
            // resolve the same number and the export holds what the page shows.
            if (!sWorkFlowNo.HasValue)
            {
                 // If no active row numbered 3 exists, sWorkFlowNo stays null and the sheet holds
                 // only the header and a totals row of zeros.
                 workFlow = Context.WorkFlow.FirstOrDefault(m => m.IsActive && m.WorkFlowNo == 3);
                if (workFlow != null)
                {
                    sWorkFlowNo = workFlow.WorkFlowNo;
                }
            }
            else
            {
                workFlow = Context.WorkFlow.FirstOrDefault(m => m.WorkFlowNo == sWorkFlowNo && m.IsActive);
            }

            var t = new UDPModels();

            if (!sWorkFlowNo.HasValue)
            {
                t.List = new List<UDPItem>();
            }
            else
            {
                t.List = GetUDPItems(sTBeginDate, sTEndDate, sCBeginDate, sCEndDate, sPaymentStatus, sUserId, sWorkFlowNo);
                QueryStep(t, sWorkFlowNo);
            }
          
            t.TotalAmount = t.List.Sum(m => m.Amount);
            t.TotalCount = t.List.Count();


            // HSSFWorkbook produces the binary .xls format, matching the content type set at the
            // end.
            var book1 = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();
            var sheet1 = book1.CreateSheet("报价单列表");
           
            //excel heading
            var index = 0;

            // The header has 23 titles, one over each data column 0 to 22, then one per workflow
            // step. Widths has 23 fixed entries plus 10 per step, so it stays aligned with them.
            string str = "报价,下单,完成,客户,产品名称,材料,单位,详细要求,备注,数量,单价,金额,安装费,运输费,设计费,其他费用,税额,合计金额,折扣,应收金额,已收金额,未收金额,订单状态";
            var widths = new List<int> { 18, 10, 10, 30, 40, 20, 10, 40, 26, 12, 12, 12, 12, 12, 12, 12, 12, 12,12,12,12,12,16 };
            // Each step adds one title and a width of 10, so step k lands in column 23 + k, the
            // index the merge loop and totals row assume.
            foreach (var dic in t.Steps)
            {
                str += "," + dic.WorkFlowStepName;
                widths.Add(10);

            }
            // Row 0 is the header; the post-increment leaves index at 1 for the first data row.
            CreateExcelTableHeader(book1, sheet1, index++, str, ',', widths, true, 10);
            // One bordered style is created once and shared by every data row.
            var rowstyle = book1.CreateCellStyle();
            rowstyle.BorderTop = BorderStyle.Thin;
            rowstyle.BorderRight = BorderStyle.Thin;
            rowstyle.BorderBottom = BorderStyle.Thin;
            rowstyle.BorderLeft = BorderStyle.Thin;
            rowstyle.VerticalAlignment =VerticalAlignment.Distributed;


            
            // first and last are 1-based Excel row numbers for the SUM formulas, since data starts
            // on 0-based row 1. last starts as if each order had one row and grows by one for each
            // extra detail row. Example: orders with 3 and 1 details give first = 2 and last = 3 +
            // 2 = 5, covering 0-based rows 1 to 4.
            var first = index +1;
            var last = first+ t.List.Count - 1;

            //excel table content
            var si = 0;
            // si and ei hold the 0-based first and last row of the current order, used for its
            // merges once its detail rows are written.
            var ei = 0;
            bool isfirst = false;
            foreach (var item in t.List)
            {
                var odlist = item.OrderDetail;
                // An order with no details still gets one row, because a blank OrderDetail is
                // appended to the list that item.OrderDetail returns.
                if (odlist.Count == 0)
                {
                    odlist.Add(new OrderDetail());
                }
                for (var j = 0; j < odlist.Count; j++)
                {
                    // On the first detail the order's row span is fixed ahead; later details only
                    // extend last for the SUM range.
                    if (j == 0)
                    {
                        isfirst = true;
                        si = index;
                        ei = si + odlist.Count - 1;
                    }
                    else
                    {
                        isfirst = false;
                        last++;
                    }
                    int jj = 0;
                    IRow newRow = sheet1.CreateRow(index++);
                    // Order-level columns 0 to 3 get values only on an order's first row. Later
                    // rows create the same cells empty, and these sit under the merged regions
                    // added after the loop.
                    if (isfirst)
                    {
                        newRow.CreateCell(jj++).SetCellValue(item.OrderNo);
                        newRow.CreateCell(jj++).SetCellValue(item.TransactionDate.ToString("yyyy-MM-dd"));
                        newRow.CreateCell(jj++).SetCellValue(item.CompletionDate== null?"":item.CompletionDate.Value.ToString("yyyy-MM-dd"));
                        newRow.CreateCell(jj++).SetCellValue(item.CustomerName);
                    }
                    else
                    {
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                    }

                    newRow.CreateCell(jj++).SetCellValue(odlist[j].OrderName);
                    newRow.CreateCell(jj++).SetCellValue(odlist[j].Material == null ? "" : odlist[j].Material.Name);
                    newRow.CreateCell(jj++).SetCellValue(odlist[j].PriceUnit == null ? "" : odlist[j].PriceUnit.Name);
                    // When both texts are present they are joined with a full-width comma, and
                    // with only TechnicText that text stands alone. Without TechnicText the cell
                    // is DetailText as is, possibly null.
                    newRow.CreateCell(jj++).SetCellValue(string.IsNullOrEmpty(odlist[j].TechnicText) ? odlist[j].DetailText : (string.IsNullOrEmpty(odlist[j].DetailText)?"": odlist[j].DetailText + "，")+ odlist[j].TechnicText);
                    newRow.CreateCell(jj++).SetCellValue(odlist[j].Memo);
                    newRow.CreateCell(jj++).SetCellValue((double)odlist[j].Number);
                    // Unit price and line amount keep four decimals while the order-level money
                    // columns below keep two. Each decimal is rounded before the cast to double.
                    newRow.CreateCell(jj++).SetCellValue((double)Math.Round(odlist[j].Price, 4));
                    newRow.CreateCell(jj++).SetCellValue((double)Math.Round(odlist[j].Amount, 4));
                    if (isfirst)
                    {
                        // Missing fee, discount and payment values are written as 0, not left
                        // blank.
                        newRow.CreateCell(jj++).SetCellValue((double)Math.Round(item.FeeInstallation.HasValue ? item.FeeInstallation.Value : 0, 2));
                        newRow.CreateCell(jj++).SetCellValue((double)Math.Round(item.FeeDelivery.HasValue ? item.FeeDelivery.Value : 0, 2));
                        newRow.CreateCell(jj++).SetCellValue((double)Math.Round(item.FeeDesign.HasValue ? item.FeeDesign.Value : 0, 2));
                        newRow.CreateCell(jj++).SetCellValue((double)Math.Round(item.FeeOther.HasValue ? item.FeeOther.Value : 0, 2));
                        newRow.CreateCell(jj++).SetCellValue((double)Math.Round(item.FeeTax.HasValue ? item.FeeTax.Value : 0, 2));
                        newRow.CreateCell(jj++).SetCellValue((double)Math.Round(item.MarketAmount, 2));
                        newRow.CreateCell(jj++).SetCellValue((double)Math.Round(item.Discount.HasValue ? item.Discount.Value : 0, 2));
                        newRow.CreateCell(jj++).SetCellValue((double)Math.Round(item.Amount, 2));
                        newRow.CreateCell(jj++).SetCellValue((double)Math.Round(item.Paid.HasValue ? item.Paid.Value : 0, 2));
                        newRow.CreateCell(jj++).SetCellValue((double)(double)Math.Round(item.Unpaid.HasValue ? item.Unpaid.Value : 0, 2));
                        newRow.CreateCell(jj++).SetCellValue(item.OrderStatus);
                        // Step users fill columns 23 onward, one cell per StepUsers entry. The
                        // padding on other rows and the merges use t.Steps.Count instead.
                        foreach (var a in item.StepUsers)
                        {
                            newRow.CreateCell(jj++).SetCellValue(a);
                        } 
                    }
                    else
                    {
                        // Eleven empty cells cover columns 12 to 22, then one per step, mirroring
                        // the first row's layout.
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                        newRow.CreateCell(jj++);
                        for (var step = 0; step < t.Steps.Count; step++)
                        {
                            newRow.CreateCell(jj++);
                        }
                    }
                    SetEntireRowCellStyle(newRow,rowstyle);

                }
                // Only orders spanning several rows are merged: columns 0 to 3, 12 to 22 and each
                // step column, each over rows si to ei. Detail columns 4 to 11 stay per row. Since
                // the cells under each merge are empty, the SUM formulas add each order's fees
                // once.
                if (odlist.Count > 1)
                {
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 0, 0));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 1, 1));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 2, 2));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 3, 3));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 12, 12));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 13, 13));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 14, 14));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 15, 15));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 16, 16));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 17, 17));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 18, 18));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 19, 19));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 20, 20));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 21, 21));
                    sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 22, 22));
                    for (var k = 0; k < t.Steps.Count; k++)
                    {
                        sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(si, ei, 23+k, 23+k));
                       
                    }
                }

            }
            // The totals row follows the last data row, with a label in column 0 and empty strings
            // through column 11.
            var newRow1 = sheet1.CreateRow(index++);
            newRow1.CreateCell(0).SetCellValue("合计");
            newRow1.CreateCell(1).SetCellValue("");
            newRow1.CreateCell(2).SetCellValue("");
            newRow1.CreateCell(3).SetCellValue("");
            newRow1.CreateCell(4).SetCellValue("");
            newRow1.CreateCell(5).SetCellValue("");
            newRow1.CreateCell(6).SetCellValue("");
            newRow1.CreateCell(7).SetCellValue("");
            newRow1.CreateCell(8).SetCellValue("");
            newRow1.CreateCell(9).SetCellValue("");
            newRow1.CreateCell(10).SetCellValue("");
            newRow1.CreateCell(11).SetCellValue("");


            int ic = 12;


            // Excel columns m to v are 0-based 12 to 21, the FeeInstallation through Unpaid
            // values; column 22 holds status and is not summed. With no orders last would be first
            // - 1, a reversed range, so literal zeros are written instead.
            if (t.List.Count > 0)
            {
                newRow1.CreateCell(ic++).SetCellFormula("SUM(m" + first + ":m" + last + ")");
                newRow1.CreateCell(ic++).SetCellFormula("SUM(n" + first + ":n" + last + ")");

                newRow1.CreateCell(ic++).SetCellFormula("SUM(o" + first + ":o" + last + ")");
                newRow1.CreateCell(ic++).SetCellFormula("SUM(p" + first + ":p" + last + ")");
                newRow1.CreateCell(ic++).SetCellFormula("SUM(q" + first + ":q" + last + ")");
                newRow1.CreateCell(ic++).SetCellFormula("SUM(r" + first + ":r" + last + ")");
                newRow1.CreateCell(ic++).SetCellFormula("SUM(s" + first + ":s" + last + ")");
                newRow1.CreateCell(ic++).SetCellFormula("SUM(t" + first + ":t" + last + ")");
                newRow1.CreateCell(ic++).SetCellFormula("SUM(u" + first + ":u" + last + ")");
                newRow1.CreateCell(ic++).SetCellFormula("SUM(v" + first + ":v" + last + ")");
            }
            else
            {
                newRow1.CreateCell(ic++).SetCellValue(Math.Round(0.0,2));
                newRow1.CreateCell(ic++).SetCellValue(Math.Round(0.0, 2));

                newRow1.CreateCell(ic++).SetCellValue(Math.Round(0.0, 2));
                newRow1.CreateCell(ic++).SetCellValue(Math.Round(0.0, 2));
                newRow1.CreateCell(ic++).SetCellValue(Math.Round(0.0, 2));
                newRow1.CreateCell(ic++).SetCellValue(Math.Round(0.0, 2));
                newRow1.CreateCell(ic++).SetCellValue(Math.Round(0.0, 2));
                newRow1.CreateCell(ic++).SetCellValue(Math.Round(0.0, 2));
                newRow1.CreateCell(ic++).SetCellValue(Math.Round(0.0, 2));
                newRow1.CreateCell(ic++).SetCellValue(Math.Round(0.0, 2));
            }
          
            // One empty cell for column 22 and one per step give the totals row as many columns as
            // the header.
            newRow1.CreateCell(ic++).SetCellValue("");
            for (var j = 0; j < t.Steps.Count; j++)
            {
                newRow1.CreateCell(ic++).SetCellValue("");
            }
            // Boldweight 700 is bold. The style is cloned into one that adds thin borders, and
            // only the totals row receives it.
            var headerstyle = book1.CreateCellStyle();
            var headerfont = book1.CreateFont();
            headerfont.Boldweight = 700;
            headerstyle.SetFont(headerfont);


            var hrowstyle = book1.CreateCellStyle();
            hrowstyle.CloneStyleFrom(headerstyle);
            hrowstyle.BorderTop = BorderStyle.Thin;
            hrowstyle.BorderRight = BorderStyle.Thin;
            hrowstyle.BorderBottom = BorderStyle.Thin;
            hrowstyle.BorderLeft = BorderStyle.Thin;


            SetEntireRowCellStyle(newRow1, hrowstyle);

            // string.Format with no placeholders returns the name unchanged.
            var filename = string.Format("报价工程明细统计表.xls");
            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + filename);

            // The workbook is written to memory and rewound to position 0 so File streams it from
            // the start; without the Seek the response body would be empty.
            book1.Write(ms);
            ms.Seek(0, SeekOrigin.Begin);
            return File(ms, "application/vnd.ms-excel");

        }

    }
}
