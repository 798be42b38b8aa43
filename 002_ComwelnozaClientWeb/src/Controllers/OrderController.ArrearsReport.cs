/*
 * Builds the order arrears report for a date range as a paged page and as an Excel download, both
 * fed by DataListPaidDebt, and holds helpers for technic cost pricing, tax fields and order detail
 * copies. The page action totals the full result before cutting out one page, while the export
 * caps rows at 30000, writes a header, body rows and a formula totals row, then streams the
 * workbook. The two tax helpers apply the same rule: copy all four tax fields when a positive tax
 * type is set, or clear all four.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// 订单欠数统计
        /// </summary>
        [Permission(PermissionNo = "P0410")]
        public ActionResult OrderArrears([MvcValidateParam(ErrorMessage = "访问出现错误，请用相关页面进入")] string sBeginDate, [MvcValidateParam(ErrorMessage = "访问出现错误，请用相关页面进入")] string sEndDate, string page)
        {         
            OrderArrears viewModel = new Models.OrderArrears();
            PagerConfig config = GetPagerConfig(page);
            // The date filter is stored on the view model's RouterDirectory under the same names
            // as the action's parameters.
            viewModel.RouterDirectory.Add("sBeginDate", sBeginDate);
            viewModel.RouterDirectory.Add("sEndDate", sEndDate);

            var data = DataListPaidDebt(sBeginDate, sEndDate);
            // The record count and totals cover the whole filtered set, not just the page that is
            // shown.
            config.TotalRecord = data.Count();
            // With no records the sums are skipped, so TotalAmount and TotalNumber keep the
            // model's initial values.
            if (config.TotalRecord > 0)
            {
                viewModel.TotalAmount = data.Sum(o => o.Amount);
                viewModel.TotalNumber = data.Sum(o => o.Number);
            }

            // CurrentPage is 1-based: page 3 with a PageSize of 20 skips 40 rows and shows rows 41
            // to 60.
            int skip = (config.CurrentPage - 1) * config.PageSize;
            var projects = data.Skip(skip).Take(config.PageSize);            
            viewModel.List = projects.ToList();
            viewModel.PagerConfig = config;

            return View(viewModel);
        }

        /// <summary>
        /// 导出订单欠数统计Excel
        /// </summary>
        /// <param name="sBeginDate">开始日期</param>
        /// <param name="sEndDate">截至日期</param>
        [Permission(PermissionNo = "P0410")]
        public ActionResult GetOrderArrearsExcel([MvcValidateParam(ErrorMessage = "访问出现错误，请用相关页面进入")] string sBeginDate, [MvcValidateParam(ErrorMessage = "访问出现错误，请用相关页面进入")] string sEndDate)
        {
            List<OrderArrearsItem> projects = null;

            var data = DataListPaidDebt(sBeginDate, sEndDate);

            // The count is taken before truncation so the warning row below can tell whether rows
            // were dropped.
            int count = data.Count();
            projects = data.Take(30000).ToList();

            //创建一个Excel文件
            string sheetName = "订单欠数统计";
            HSSFWorkbook workbook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();
            ISheet sheet = workbook.CreateSheet(sheetName);
            int rowIndex = 0;

            //创建表头
            string headerText = "客户名称,欠数,欠数金额";
            // One width per header column, in the same order as headerText.
            List<int> tableWidths = new List<int>() { 25, 15, 15 };
            int cellCount = headerText.Split(',').Count();

            ICellStyle headerStyle = workbook.CreateCellStyle();
            IFont headerFont = workbook.CreateFont();
            headerFont.Boldweight = (short)FontBoldWeight.Bold;
            headerStyle.SetFont(headerFont);

            if (count > 30000)
            {
                // The warning takes row 0, which moves the header and every data row down by one.
                ICell c = sheet.CreateRow(rowIndex++).CreateCell(0);
                c.SetCellValue("导出行数，大于Excel 支持文件最大行（30000）数，只能导出文件最大支持的数量。建议分批次导出");
                c.CellStyle = headerStyle;
            }

            //创建表格头
            CreateExcelTableHeader(workbook, sheet, rowIndex++, headerText, ',', tableWidths, true, 10);

            //创建表格体，设置样式
            ICellStyle bodyStyle = workbook.CreateCellStyle();
            bodyStyle.BorderTop = BorderStyle.Thin;
            bodyStyle.BorderRight = BorderStyle.Thin;
            bodyStyle.BorderBottom = BorderStyle.Thin;
            bodyStyle.BorderLeft = BorderStyle.Thin;           
            bodyStyle.VerticalAlignment = VerticalAlignment.Center;
            int cellIndex;
            // NPOI rows are 0-based but formula references are 1-based, hence the +1. With no
            // warning, the header is row 0, rowIndex becomes 1 and firstDataRow is 2, so data
            // starts at Excel row 2.
            int firstDataRow = rowIndex + 1;

            foreach (var item in projects)
            {
                IRow dataRow = sheet.CreateRow(rowIndex++);
                cellIndex = 0;
                dataRow.CreateCell(cellIndex++).SetCellValue(item.CustomerName);
                dataRow.CreateCell(cellIndex++).SetCellValue((double)item.Number);
                // NPOI numeric cells take double, so the decimal amount is converted first.
                dataRow.CreateCell(cellIndex++).SetCellValue(DecimalToDouble(item.Amount));

                //设置当前行的样式
                SetEntireRowCellStyle(dataRow, bodyStyle);
            }

            //增加合计栏
            if (projects.Count > 0)
            {
                IRow dataRow = sheet.CreateRow(rowIndex++);
                cellIndex = 0;
                int beginIndex = firstDataRow;
                // Five items starting at row 2 give rows 2 to 6, so the formulas become SUM(B2:B6)
                // and SUM(C2:C6).
                int endIndex = projects.Count + firstDataRow - 1;
                dataRow.CreateCell(cellIndex++).SetCellValue("总计：");
                // Totals are written as formulas, so Excel computes them from the cells above
                // rather than storing fixed values.
                dataRow.CreateCell(cellIndex++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "B", beginIndex, endIndex));
                dataRow.CreateCell(cellIndex++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "C", beginIndex, endIndex));

                SetEntireRowCellStyle(dataRow, bodyStyle);
            }

            //输出Excel文件
            string file = string.Format("{0}-{1}.xls", sheetName, DateTime.Now.ToString("yyyyMMdd"));
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + file);
            // The workbook is written to the memory stream only after every row exists.
            workbook.Write(ms);
            // The stream is rewound so File reads it from the start; left at the end, the download
            // would be empty.
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            return File(ms, "application/octet-stream");
        }

        /// <summary>
        /// 根据选中的材质、工艺，获取工艺成本价
        /// </summary>
        public decimal GetTechnicPriceFromTechnicObject([MvcValidateParam(ErrorMessage = "缺少材质信息，请重试")] int? materialId, [MvcValidateParam(ErrorMessage = "缺少工艺数据，请重试")] string techinics)
        {
            // Missing material, an empty string, an empty JSON array or the literal "null" all
            // price to zero without touching the database.
            if (!materialId.HasValue || string.IsNullOrEmpty(techinics) || techinics == "[]" || techinics == "null")
            {
                return 0.0M;
            }

            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
            // The technics argument is a JSON array that is turned into OrderTechnicModel items,
            // of which only TechnicId is used here.
            List<OrderTechnicModel> items = (List<OrderTechnicModel>)js.Deserialize(techinics, typeof(List<OrderTechnicModel>));

            decimal price = 0.0M;
            // All MaterialTechnic rows are loaded once, and each item is then matched against this
            // list. For example, two matched technics costing 1.5 and 2.0 give 3.5.
            var mts = Context.MaterialTechnic.ToList();

            foreach (var t in items)
            {
                // Only the first row matching material and technic is priced. Items with no
                // matching row add nothing.
                var o = mts.FirstOrDefault(m => m.MaterialId == materialId && m.TechnicId == t.TechnicId);

                if (o != null)
                {
                    price += o.CostPrice;
                }
            }

            return price;
        }

        /// <summary>
        /// 设置当前订单税收
        /// </summary>
        private void SetOrderTaxInfo(OrderItem item, Order order)
        {
            // Only a positive TaxType counts as taxed. A null, zero or negative type falls to the
            // else branch.
            if (item.TaxType.HasValue && item.TaxType.Value > 0)
            {
                order.FeeTax = item.FeeTax;
                order.TaxRatio = item.TaxRatio;
                order.TaxType = item.TaxType;
                order.TaxAmount = item.TaxAmount;
            }
            else
            {
                // All four fields are cleared together, so an order that had tax before keeps no
                // leftover tax values.
                order.FeeTax = null;
                order.TaxRatio = null;
                order.TaxType = null;
                order.TaxAmount = null;
            }
        }

        /// <summary>
        /// 设置新报价单的税收
        /// </summary>
        private void SetQuotationTaxInfo(QuotationItem item, Quotation quotation)
        {
            // Same rule as SetOrderTaxInfo, applied to a quotation instead of an order.
            if (item.TaxType.HasValue && item.TaxType.Value > 0)
            {
                quotation.FeeTax = item.FeeTax;
                quotation.TaxRatio = item.TaxRatio;
                quotation.TaxType = item.TaxType;
                quotation.TaxAmount = item.TaxAmount;
            }
            else
            {
                quotation.FeeTax = null;
                quotation.TaxRatio = null;
                quotation.TaxType = null;
                quotation.TaxAmount = null;
            }
        }

        /// <summary>
        /// 根据原始的对象创建副本，但不包括原有的订单号
        /// </summary>
        private void CreateOrderDetailsCopyFromOrderDetail(OrderDetail detail, OrderDetail origin)
        {
            // Id is reset to 0 instead of being copied, so the copy does not carry the origin's
            // key. Fields not set below keep whatever value detail already holds.
            detail.Id = 0;
            detail.Detail = origin.Detail;
            detail.DetailText = origin.DetailText;
            detail.Category = origin.Category;
            detail.ReportCategory = origin.ReportCategory;
            detail.CategoryName = origin.CategoryName;
            detail.Number = origin.Number;
            detail.Price = origin.Price;
            detail.Amount = origin.Amount;
            detail.Memo = origin.Memo;
            // CreateTime is the moment of copying, not the origin's creation time.
            detail.CreateTime = DateTime.Now;
            detail.OrderName = origin.OrderName;
            detail.PriceUnitId = origin.PriceUnitId;
            detail.MaterialId = origin.MaterialId;
            detail.MaterialCostPrice = origin.MaterialCostPrice;
            detail.StockNumber = origin.StockNumber;
            detail.Technic = origin.Technic;
            detail.TechnicText = origin.TechnicText;
        }
    }
}
