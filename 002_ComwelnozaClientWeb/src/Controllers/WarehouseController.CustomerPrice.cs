/*
 * Serves the customer exclusive price page, saves price edits and copies, and exports suppliers to
 * an .xls download. CustomerPrice fills the material and customer dropdowns, picks a default
 * material when no filter is given, runs the QueryCustomerPrices lookup, sorts the result in
 * memory and pages it 50 rows at a time. CopyCustomerPrice and UpdateCustomerPrice call a context
 * operation, then SaveChanges, and reply with state 0. GetSupplierExcel queries suppliers, writes
 * a header row and one row per supplier, and streams the workbook as an attachment.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using MvcPager;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class WarehouseController : BaseController
    {
        /// <summary>
        /// 客户专享价列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), Permission(PermissionNo = "P0313")]
        public ActionResult CustomerPrice(int? sMaterialId, string sCustomerNo, string page)
        {
            // An empty customer number becomes null, so the later checks and the lookup see a
            // single "no customer" value.
            sCustomerNo = string.IsNullOrEmpty(sCustomerNo) ? null : sCustomerNo;

            CustomerPriceList model = new CustomerPriceList();
            model.DdlMaterial = this.GroupedDropdownListMaterial(false, true);
            // The placeholder takes index 0, so real materials start at index 1.
            model.DdlMaterial.Insert(0, new SelectListItem { Text = "- 所有物料 -", Value = "" });
            model.DdlCustomer = this.BindCustomerDdl();

            // With no filter at all, the first entry after the placeholder is chosen so the page
            // opens with data; Count > 1 ensures such an entry exists.
            if (sMaterialId == null && string.IsNullOrEmpty(sCustomerNo) && model.DdlMaterial.Count > 1)
            {
                sMaterialId = int.Parse(model.DdlMaterial[1].Value);
            }

            var pagerConfig = BaseController.GetPagerConfig(page);
            pagerConfig.PageSize = 50;
            // These route values carry the filters onto the pager links.
            model.RouterDirectory.Add("sMaterialId", sMaterialId);
            model.RouterDirectory.Add("sCustomerNo", sCustomerNo);
            ViewBag.sMaterialId = sMaterialId;
            ViewBag.sCustomerNo = sCustomerNo;

            List<QueryCustomerPrices_Result> results = new List<QueryCustomerPrices_Result>();
            // Neither filter is set only when the material list holds just the placeholder; then
            // no query runs and the page is empty.
            if (sMaterialId != null || !string.IsNullOrEmpty(sCustomerNo))
            {
                results = this.Context.QueryCustomerPrices(sCustomerNo, sMaterialId).ToList();
            }

            // With a material chosen, rows sort by IsOverPrice, false before true; otherwise they
            // sort by OverPriceValue ascending.
            if (sMaterialId.HasValue)
            {
                results = results.OrderBy(x => x.IsOverPrice).ToList();
            }
            else
            {
                results = results.OrderBy(x => x.OverPriceValue).ToList();
            }

            // The total comes from the full list, and ToPagedList slices out one page; page 3 at
            // size 50 shows rows 101 to 150.
            pagerConfig.TotalRecord = results.Count();
            model.CustomerPrices = results.ToPagedList(pagerConfig.CurrentPage, pagerConfig.PageSize);
            model.PagerConfig = pagerConfig;

            return View(model);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult CopyCustomerPrice(string sourceCustomerNo, string destinationCustomerNo)
        {
            JsonResult json = new JsonResult();
            this.Context.CopyCustomerPrice(sourceCustomerNo, destinationCustomerNo);

            // The copy is only committed to the database by this SaveChanges call.
            this.Context.SaveChanges();

            json.Data = new
            {
                state = 0,
            };
            return json;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult UpdateCustomerPrice(string customerNo, int materialId, decimal? sailPrice)
        {
            JsonResult json = new JsonResult();
            this.Context.SetCustomerPrice(customerNo, materialId, sailPrice);
            this.Context.SaveChanges();

            json.Data = new
            {
                state = 0,
                sailPrice = sailPrice == null ? null : (decimal?)Math.Round(sailPrice.Value, 4),
            };
            return json;
        }

        /// <summary>
        /// 供应商excel导出
        /// </summary>
        /// <param name="sKeywords">关键字</param>
        [MethodImpl(MethodImplOptions.NoInlining), Permission(PermissionNo = "P0806")]
        public ActionResult GetSupplierExcel(string sKeywords)
        {
            #region 查询条件

            List<Supplier> data = null;

            // Only active suppliers that are not system reserved are exported, oldest first.
            IQueryable<Supplier> query = Context.Supplier.Where(x => x.IsActive == true && !x.IsSystemReserved).OrderBy(x => x.CreateTime);
            if (!string.IsNullOrEmpty(sKeywords))
            {
                // The keyword is trimmed before the name match, so surrounding spaces do not block
                // a match.
                sKeywords = sKeywords.Trim();
                query = query.Where(x => x.Name.Contains(sKeywords));
            }

            data = query.ToList();

            #endregion 查询条件

            string sheetName = "供应商";
            HSSFWorkbook workbook = new HSSFWorkbook();
            MemoryStream file = new MemoryStream();
            ISheet sheet = workbook.CreateSheet(sheetName);
            
            CompanySetting companySetting = GetCompanySettings();

            int rowBegin = 0;

            #region 设置Excel头

            string sTableHeaders = "供应商名称,联系人,电话,手机,邮箱,银行账户,账户名称,开户行,备注";
            List<int> colWidths = new List<int>();
            // The loop adds one width of 20 for each of the nine header columns.
            for (int i = 1; i <= sTableHeaders.Split(',').Count(); i++)
            {
                colWidths.Add(20);//设置列宽
            }

            // The header takes row 0; the post-increment makes data start at row 1.
            this.CreateExcelTableHeader(workbook, sheet, rowBegin++, sTableHeaders, ',', colWidths, true, (short)10);
            #endregion

            #region 设置表格样式

            // One style is shared by every data row rather than created per row.
            ICellStyle style = workbook.CreateCellStyle();

            //设置边框
            style.BorderTop = BorderStyle.Thin;
            style.BorderRight = BorderStyle.Thin;
            style.BorderBottom = BorderStyle.Thin;
            style.BorderLeft = BorderStyle.Thin;

            style.VerticalAlignment = VerticalAlignment.Center;

            #endregion

            foreach (var item in data)
            {
                IRow row = sheet.CreateRow(rowBegin++);
                int cellIndex = 0;
                // Cells are written in the same order as the header string, so both must change
                // together.
                row.CreateCell(cellIndex++).SetCellValue(item.Name);
                row.CreateCell(cellIndex++).SetCellValue(item.Contact);
                row.CreateCell(cellIndex++).SetCellValue(item.Phone);
                row.CreateCell(cellIndex++).SetCellValue(item.Mobile);
                row.CreateCell(cellIndex++).SetCellValue(item.Email);
                row.CreateCell(cellIndex++).SetCellValue(item.BankAccount);
                row.CreateCell(cellIndex++).SetCellValue(item.BankAccountName);
                row.CreateCell(cellIndex++).SetCellValue(item.Bank);
                row.CreateCell(cellIndex++).SetCellValue(item.Memo);
                this.SetEntireRowCellStyle(row, style);
            }

            // The name is the sheet title, a hyphen and a timestamp down to seconds.
            string fileName = string.Format("{0}-{1}.xls", sheetName, DateTime.Now.ToString("yyyyMMddhhmmss"));
            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);
            workbook.Write(file);
            // The stream is rewound after writing so the file is sent from its first byte.
            file.Seek(0, SeekOrigin.Begin);
            return File(file, "application/vnd.ms-excel");
        }
    }
}
