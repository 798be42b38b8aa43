/*
 * Builds .xls spreadsheet downloads for three warehouse lists: materials, stock of active
 * materials and customer prices. Each action reads its rows with Entity Framework, narrowed by
 * optional query-string filters, and materializes them into a list. It then writes a header row
 * through CreateExcelTableHeader and one bordered data row per record into an NPOI HSSF workbook.
 * The workbook is serialized to an in-memory stream and returned as an attachment. The three
 * actions share no state beyond the controller's Context and Response.
 */
using System;
using Com._welnoza.ClientWeb.Utilities;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using NPOI.HSSF.UserModel;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Data.Entity;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class WarehouseController : BaseController
    {
        #region 物料管理
        /// <summary>
        /// Exports the material list. Keyword, category and status filters are each applied only
        /// when supplied, so with no arguments every material is exported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Utilities.Permission(PermissionNo = "P0801")]
        public ActionResult GetMaterialExcel(int? sStatus, int? sCategoryId, string sKeywords)
        {
            // 查询数据
            List<Material> olists = null;
            // The cast to IQueryable lets each later Include or Where be assigned back to the same
            // variable, which a DbSet-typed variable could not hold.
            var DbSet = Context.Material as IQueryable<Material>;

            // The price unit, category and Material2 are loaded eagerly because the row loop below
            // reads all three from every material after the query has run.
            DbSet = DbSet.Include(v => v.PriceUnit)
                .Include(v => v.MaterialCategory)
                .Include(v => v.Material2);

            if (!string.IsNullOrEmpty(sKeywords))
            {
                // Entity Framework turns Contains into a SQL LIKE substring match, and only the
                // name is searched.
                DbSet = DbSet.Where(v => v.Name.Contains(sKeywords));
            }

            if (sCategoryId != null)
            {
                DbSet = DbSet.Where(v => v.CategoryId == sCategoryId);
            }

            if (sStatus != null)
            {
                // Only the value 1 selects active materials. Any other non-null value, such as 0
                // or 2, selects inactive ones.
                if (sStatus == 1)
                {
                    DbSet = DbSet.Where(v => v.IsActive == true);
                }
                else
                {
                    DbSet = DbSet.Where(v => v.IsActive == false);
                }
            }

            // 查询数据
            DbSet = DbSet.OrderByDescending(v => v.IsActive).ThenBy(v => v.CategoryId).ThenBy(v => v.CreateTime);
            // Sorting on IsActive descending puts active materials (true) before inactive ones.
            // Within each group, rows are ordered by category id and then by oldest creation time
            // first.
            olists = DbSet.ToList();

            // 生成Excel表格
            string fileName = "物料列表";
            // HSSF writes the legacy .xls format, matching the extension in the download name.
            // That format caps a sheet at 65,536 rows, including the header.
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            MemoryStream file = new MemoryStream();
            NPOI.SS.UserModel.ISheet sheet = hssfworkbook.CreateSheet(fileName);

            CompanySetting CompanySetting = GetCompanySettings();

            int iLine = 0;

            #region 创建头部
            // There are twelve titles, and each data row below writes exactly twelve cells in the
            // same order. A column added here needs a matching cell in the loop.
            string headerTitles = "名称,物料分类,成本, 销售指导价, 出厂价, 价格单位, 外采标记, 库存标记, 替代物料, 建议销售价, 状态, 备注";
            List<int> headerWidths = new List<int>();
            // One width of 20 is added per title, so the widths list always matches the number of
            // header columns.
            for (int i = 0; i < headerTitles.Split(',').Count(); i++)
            {
                headerWidths.Add(20);
            }

            // The header takes row 0, and the post-increment leaves iLine at 1, so data starts on
            // the next row.
            this.CreateExcelTableHeader(hssfworkbook, sheet, iLine++, headerTitles, ',', headerWidths, true, 10);
            #endregion

            // A single thin-bordered, vertically centred style is created once and shared by all
            // data rows. An .xls workbook can hold only a limited number of cell styles, so
            // creating one per row would not scale.
            ICellStyle cellStyle = hssfworkbook.CreateCellStyle();
            cellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.VerticalAlignment = VerticalAlignment.Center;

            #region 创建内容
            foreach (Material material in olists)
            {
                IRow row = sheet.CreateRow(iLine++);
                int iCell = 0;
                row.CreateCell(iCell++).SetCellValue(material.Name);
                row.CreateCell(iCell++).SetCellValue(material.MaterialCategory.Name);
                // Prices go through NFormat.FormatWithZero and are written as text, not numbers.
                row.CreateCell(iCell++).SetCellValue(NFormat.FormatWithZero(material.CostPrice));
                row.CreateCell(iCell++).SetCellValue(NFormat.FormatWithZero(material.SailPrice));
                row.CreateCell(iCell++).SetCellValue(NFormat.FormatWithZero(material.FactoryPrice));
                row.CreateCell(iCell++).SetCellValue(material.PriceUnit.Name);
                // The order and stock flags become a check mark when true and an empty cell when
                // false.
                row.CreateCell(iCell++).SetCellValue(material.ForOrder ? "√" : "");
                row.CreateCell(iCell++).SetCellValue(material.ForStock ? "√" : "");
                // Material2 is optional; when it is null the cell is left as an empty string.
                row.CreateCell(iCell++).SetCellValue(material.Material2 == null ? "" : material.Material2.Name);
                row.CreateCell(iCell++).SetCellValue(NFormat.FormatWithZero(material.SailPrice));
                row.CreateCell(iCell++).SetCellValue(material.IsActive ? "启用" : "停用");
                row.CreateCell(iCell++).SetCellValue(material.Memo);

                // The shared style is applied after all of the row's cells have been created.
                SetEntireRowCellStyle(row, cellStyle);
            }
            #endregion

            // The download name is the sheet name plus the server's current date as eight yyyyMMdd
            // digits, with an .xls extension.
            string sHeaderEncoding = string.Format("{0}_{1}.xls", fileName, DateTime.Now.ToString("yyyyMMdd"));

            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + sHeaderEncoding);
            // Writing leaves the stream positioned at its end. Without the rewind on the next
            // line, the returned file would be sent from that position with no content.
            hssfworkbook.Write(file);
            file.Seek(0, SeekOrigin.Begin);
            return File(file, "application/octet-stream");
        }

        #endregion

        #region 库存管理

        /// <summary>
        /// Exports stock records, limited to materials that are active. An optional keyword is
        /// matched against either the material name or its category name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Utilities.Permission(PermissionNo = "P0807")]
        public ActionResult GetStockExcel(string sKeywords)
        {
            // 查询数据
            List<Stock> olists = null;
            // Query syntax yields an IQueryable<Stock>, so the optional keyword filter can be
            // chained onto the same variable.
            var DbSet = from v in Context.Stock
                        where v.Material.IsActive == true
                        select v;

            if (!string.IsNullOrEmpty(sKeywords))
            {
                DbSet = DbSet.Where(v => v.Material.Name.Contains(sKeywords) || v.Material.MaterialCategory.Name.Contains(sKeywords));
            }

            // Rows are grouped by material category id only, so the order within a category is not
            // fixed.
            DbSet = DbSet.OrderBy(v => v.Material.CategoryId);
            olists = DbSet.ToList();

            // 生成Excel表格
            string fileName = "库存列表";
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            MemoryStream file = new MemoryStream();
            NPOI.SS.UserModel.ISheet sheet = hssfworkbook.CreateSheet(fileName);

            CompanySetting CompanySetting = GetCompanySettings();

            int iLine = 0;

            #region 创建头部
            // Five titles correspond one-to-one with the five cells written for each stock row.
            string headerTitles = "物料分类,物料,价格单位,数量,库存报警底限";
            List<int> headerWidths = new List<int>();
            for (int i = 0; i < headerTitles.Split(',').Count(); i++)
            {
                headerWidths.Add(20);
            }

            this.CreateExcelTableHeader(hssfworkbook, sheet, iLine++, headerTitles, ',', headerWidths, true, 10);
            #endregion

            ICellStyle cellStyle = hssfworkbook.CreateCellStyle();
            cellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.VerticalAlignment = VerticalAlignment.Center;

            #region 创建内容
            foreach (Stock stock in olists)
            {
                IRow row = sheet.CreateRow(iLine++);
                int iCell = 0;
                row.CreateCell(iCell++).SetCellValue(stock.Material.MaterialCategory.Name);
                row.CreateCell(iCell++).SetCellValue(stock.Material.Name);
                row.CreateCell(iCell++).SetCellValue(stock.Material.PriceUnit.Name);
                // Quantity uses FormatWithZero, while the alarm threshold uses FormatWithEmpty, so
                // the two formatters are used for different columns.
                row.CreateCell(iCell++).SetCellValue(NFormat.FormatWithZero(stock.Number));
                row.CreateCell(iCell++).SetCellValue(NFormat.FormatWithEmpty(stock.Material.SafetyStock));

                SetEntireRowCellStyle(row, cellStyle);
            }
            #endregion

            string sHeaderEncoding = string.Format("{0}_{1}.xls", fileName, DateTime.Now.ToString("yyyyMMdd"));

            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + sHeaderEncoding);
            hssfworkbook.Write(file);
            file.Seek(0, SeekOrigin.Begin);
            return File(file, "application/octet-stream");

        }
        #endregion

        #region 客户价格管理

        /// <summary>
        /// Exports customer-specific prices filtered by material, by customer number, or by both.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Utilities.Permission(PermissionNo = "P0313")]
        public ActionResult GetCustomerPriceExcel(int? sMaterialId, int? sCustomerNo)
        {
            List<QueryCustomerPrices_Result> olists = null;
            var qCustomerPrices = new List<QueryCustomerPrices_Result>();

            // The query runs only when at least one filter is given. With neither, the list stays
            // empty and the file holds just the header row.
            if (sMaterialId != null || sCustomerNo != null)
            {
                // The customer number is passed on as a string, or as null when absent. The
                // material id is passed through unchanged.
                qCustomerPrices = Context.QueryCustomerPrices(sCustomerNo == null ? null : sCustomerNo.ToString(), sMaterialId).ToList();
            }

            // With a material filter, rows are sorted by customer number, which lists customers
            // side by side for that material. Otherwise they are sorted by material id.
            if (sMaterialId != null)
            {
                qCustomerPrices = qCustomerPrices.OrderBy(v => v.CustomerNo).ToList();
            }
            else
            {
                qCustomerPrices = qCustomerPrices.OrderBy(v => v.MaterialId).ToList();
            }

            olists = qCustomerPrices.ToList();

            // 生成Excel表格
            string fileName = "客户价格列表";
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            MemoryStream file = new MemoryStream();
            NPOI.SS.UserModel.ISheet sheet = hssfworkbook.CreateSheet(fileName);

            CompanySetting CompanySetting = GetCompanySettings();

            int iLine = 0;

            #region 创建头部
            // Four titles match the customer, material, unit and price cells written for each
            // result row.
            string headerTitles = "客户名称,物料名称,单位,现销价(含税)";
            List<int> headerWidths = new List<int>();
            for (int i = 0; i < headerTitles.Split(',').Count(); i++)
            {
                headerWidths.Add(20);
            }

            this.CreateExcelTableHeader(hssfworkbook, sheet, iLine++, headerTitles, ',', headerWidths, true, 10);
            #endregion

            ICellStyle cellStyle = hssfworkbook.CreateCellStyle();
            cellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.VerticalAlignment = VerticalAlignment.Center;

            #region 创建内容
            foreach (var material in olists)
            {
                IRow row = sheet.CreateRow(iLine++);
                int iCell = 0;
                row.CreateCell(iCell++).SetCellValue(material.CustomerName);
                row.CreateCell(iCell++).SetCellValue(material.MaterialName);
                row.CreateCell(iCell++).SetCellValue(material.UnitName);
                // The price uses FormatWithEmpty, unlike the material export's price columns,
                // which use FormatWithZero.
                row.CreateCell(iCell++).SetCellValue(NFormat.FormatWithEmpty(material.SailPrice));

                SetEntireRowCellStyle(row, cellStyle);
            }
            #endregion

            string sHeaderEncoding = string.Format("{0}_{1}.xls", fileName, DateTime.Now.ToString("yyyyMMdd"));

            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + sHeaderEncoding);
            // As in the other exports, the stream is rewound after writing so the whole workbook
            // is returned from its first byte.
            hssfworkbook.Write(file);
            file.Seek(0, SeekOrigin.Begin);
            return File(file, "application/octet-stream");
        }


        #endregion
    }
}
