/*
 * Builds a legacy-format Excel (.xls) report of per-order costs for a date range and key, and
 * returns it as a download. Each row from QueryOrderCost becomes one sheet row under a header row
 * drawn by CreateExcelTableHeader, and a totals row of SUM formulas follows when there is at least
 * one order. DecimalToDouble turns nullable decimals into cell values, with null becoming 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;
using System.Data.Entity.Core.Objects;
using Com._welnoza.ClientWeb;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// 匯出訂單成本Excel
        /// </summary>
        [Permission(PermissionNo = "P0407")] //工單報表 :匯出訂單成本 excel		
        public ActionResult GetOrderCostExcel(DateTime BeginDate, DateTime EndDate, string Key)
        {
			List<QueryOrderCost_Result> list = null;
			ObjectResult<QueryOrderCost_Result> r = this.Context.QueryOrderCost(BeginDate, EndDate, Key);
			// The result is materialized so its Count can size the totals formulas later.
			list = r.ToList();

			string sheetName = "訂單成本匯出";
			HSSFWorkbook workbook = new HSSFWorkbook();
			System.IO.MemoryStream ms = new MemoryStream();
			ISheet sheet = workbook.CreateSheet(sheetName);
			CompanySetting companySetting = GetCompanySettings();

			int currentRow = 0;
			string columnHeaderText = "訂單編號,客戶名稱,訂單名稱,製作人,設計費,品牌費用,加工,出廠成本,傭金,交際費,安裝費,稅金及其它費用,其它,費用合計,訂單金額,毛利,備註";
			List<int> columnWidth = new List<int>();
			// The header string defines 17 columns, and every width starts at 10.
			int columnCount = columnHeaderText.Split(',').Count();
			for (int i = 0; i < columnCount; i++)
			{
				columnWidth.Add(10);
			}

			// Order number, customer name, order name and the last (memo) column get wider widths.
			columnWidth[0] = 15;
			columnWidth[1] = 25;
			columnWidth[2] = 30;
			columnWidth[columnWidth.Count - 1] = 20;

			// Passing currentRow++ puts the header in row index 0, so data starts at index 1,
			// which is Excel row 2.
			CreateExcelTableHeader(workbook, sheet, currentRow++, columnHeaderText, ',', columnWidth, true, 10); // 匯出id=10
			// One style object is shared by every data and totals cell: thin borders on all four
			// sides and centered vertically.
			ICellStyle entireCellLeftStyle = workbook.CreateCellStyle();
			entireCellLeftStyle.BorderTop = BorderStyle.Thin;
			entireCellLeftStyle.BorderRight = BorderStyle.Thin;
			entireCellLeftStyle.BorderBottom = BorderStyle.Thin;
			entireCellLeftStyle.BorderLeft = BorderStyle.Thin;
			entireCellLeftStyle.VerticalAlignment = VerticalAlignment.Center;

			foreach (var item in list)
			{
				IRow currentDataRow = sheet.CreateRow(currentRow++);
				// k is the column index, so the order of these writes must match the header order.
				int k = 0;
				currentDataRow.CreateCell(k++).SetCellValue(item.OrderNo);
				currentDataRow.CreateCell(k++).SetCellValue(item.CustomerName);
				currentDataRow.CreateCell(k++).SetCellValue(item.OrderName);
				currentDataRow.CreateCell(k++).SetCellValue(item.Creator);
				currentDataRow.CreateCell(k++).SetCellValue(this.DecimalToDouble(item.FeeDesign));
				currentDataRow.CreateCell(k++).SetCellValue(this.DecimalToDouble(item.FeeMaterial));
				currentDataRow.CreateCell(k++).SetCellValue(this.DecimalToDouble(item.FeeProcessing));
				currentDataRow.CreateCell(k++).SetCellValue(this.DecimalToDouble(item.FeeFactory));
				currentDataRow.CreateCell(k++).SetCellValue(this.DecimalToDouble(item.FeeCommission));
				currentDataRow.CreateCell(k++).SetCellValue(this.DecimalToDouble(item.FeeCommunication));
				currentDataRow.CreateCell(k++).SetCellValue(this.DecimalToDouble(item.FeeInstallation));
				currentDataRow.CreateCell(k++).SetCellValue(this.DecimalToDouble(item.FeeTax));
				currentDataRow.CreateCell(k++).SetCellValue(this.DecimalToDouble(item.FeeOther));
				currentDataRow.CreateCell(k++).SetCellValue(this.DecimalToDouble(item.TotalFee));
				currentDataRow.CreateCell(k++).SetCellValue(this.DecimalToDouble(item.Amount));
				// Gross margin is Amount minus TotalFee, with a missing TotalFee counted as 0. For
				// example, Amount 1000 with no fees gives 1000.
				currentDataRow.CreateCell(k++).SetCellValue(this.DecimalToDouble(item.Amount - (item.TotalFee.HasValue ? item.TotalFee.Value : 0m)));
				currentDataRow.CreateCell(k++).SetCellValue(item.Memo);

				this.SetEntireRowCellStyle(currentDataRow, entireCellLeftStyle);
			}

			// With no orders, no totals row is written, which avoids a reversed range such as
			// E2:E1.
			if (list.Count > 0)
			{
				IRow lastDataRow = sheet.CreateRow(currentRow++);
				int j = 0;
				// i = 2 is the first data row in Excel's 1-based numbering, and snd is the last.
				// For example, 3 orders sit in rows 2–4, giving SUM(E2:E4).
				int i = 2;
				int snd = list.Count + 1;
				lastDataRow.CreateCell(j++).SetCellValue("合計");
				lastDataRow.CreateCell(j++).SetCellValue("");
				lastDataRow.CreateCell(j++).SetCellValue("");
				lastDataRow.CreateCell(j++).SetCellValue("");
				// Letters E through P match cell indexes 4 to 15: the eleven fee and amount
				// columns plus the margin. They must move if columns are added or reordered.
				lastDataRow.CreateCell(j++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "E", i, snd));
				lastDataRow.CreateCell(j++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "F", i, snd));
				lastDataRow.CreateCell(j++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "G", i, snd));
				lastDataRow.CreateCell(j++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "H", i, snd));
				lastDataRow.CreateCell(j++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "I", i, snd));
				lastDataRow.CreateCell(j++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "J", i, snd));
				lastDataRow.CreateCell(j++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "K", i, snd));
				lastDataRow.CreateCell(j++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "L", i, snd));
				lastDataRow.CreateCell(j++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "M", i, snd));
				lastDataRow.CreateCell(j++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "N", i, snd));
				lastDataRow.CreateCell(j++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "O", i, snd));
				lastDataRow.CreateCell(j++).SetCellFormula(string.Format("SUM({0}{1}:{0}{2})", "P", i, snd));
				// The memo column has nothing to total, so it is left blank.
				lastDataRow.CreateCell(j++).SetCellValue("");
				this.SetEntireRowCellStyle(lastDataRow, entireCellLeftStyle);
			}



			// The file name carries the server's local time down to the second.
			string fileName = string.Format("{0}_{1}.xls", sheetName, DateTime.Now.ToString("yyyyMMdd_HHmmss"));
			Response.Clear();
			Response.ContentType = "application/vnd.ms-excel";
			// The attachment header is added by hand because the returned FileStreamResult sets no
			// download name.
			Response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);
			// The stream is rewound after writing so the result streams the workbook from its
			// first byte.
			workbook.Write(ms);
			ms.Seek(0, SeekOrigin.Begin);
			return new FileStreamResult(ms, "application/vnd.ms-excel");
		}

		/// <summary>
		/// Gives 0 for null, so an empty fee still fills a numeric cell and adds nothing to the SUM
		/// formulas.
		/// </summary>
		public double DecimalToDouble(decimal? value)
		{
			if (!value.HasValue)
			{
				return 0;
			}

			return (double)value.Value;
		}
    }
}
