/*
 * Imports materials from an uploaded spreadsheet and manages per-factory supply prices. An upload
 * is checked, saved to a temp file and read as rows of ten cells. CheckMaterialData then validates
 * the header and rows and fills a list of materials, which are saved together only if it reports
 * no error. FactoryPrice and GetFactoryPriceExcel share the same QueryFactoryPrices call and sort
 * rule: the first pages the rows into a view, the second writes them to an .xls download.
 * CopyFactoryPrice and UpdateFactoryPrice pass their arguments to context methods and save.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using MvcPager;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class WarehouseController : BaseController
    {
        [Permission(PermissionNo = "P0801")]
        public ActionResult MaterialImport()
        {
            // The limit is the configured size in MB rounded to two places. For example, 2.5 is
            // shown as "2.5MB".
            ViewBag.MaxSizeLimitation = Math.Round(AttachmentConfigurate.SizeLimitation, 2).ToString() + "MB";
            return View();
        }
        [Permission(PermissionNo = "P0801")]
        public JsonResult MaterialFileUpload(System.Web.HttpPostedFileBase fileToUpload)
        {
            var jr = new JsonResult();

            var sizeLimitation = AttachmentConfigurate;

            string fileName = string.Empty;
            
            // The extension is lower-cased and loses its dot, so "Book.XLSX" gives "xlsx". The
            // ternary guards the null upload, because this runs before the null check below.
            var fileExtension = fileToUpload == null ? string.Empty : Path.GetExtension(fileToUpload.FileName).Replace(".", "").ToLower();

            #region 检查文件是否合法
            if (fileToUpload == null)
            {
                jr.Data = new { stat = 1, msg = "上传的文件为空" };
                // Json(jr, ...) serializes the JsonResult object itself, so on every path the
                // client reads stat and msg under its Data property.
                return Json(jr, JsonRequestBehavior.AllowGet);
            }

            string url = sizeLimitation.RootPath;
            url = Path.Combine(url, "temp");

            // The temp folder under the configured root is created on first use. A failure to
            // create it is reported as stat 1 rather than thrown.
            if (!System.IO.Directory.Exists(url))
            {
                try { System.IO.Directory.CreateDirectory(url); }
                catch
                {
                    jr.Data = new { stat = 1, msg = "无法创建目录,请检查配置文件或权限" };
                    return Json(jr, JsonRequestBehavior.AllowGet);
                }
            }
            fileName = Path.GetFileName(fileToUpload.FileName);

            // SizeLimitation is in megabytes. A limit of 2 allows 2 × 1024 × 1024 = 2,097,152
            // bytes, and a file of exactly that size passes.
            if (fileToUpload.ContentLength > 1024 * 1024 * sizeLimitation.SizeLimitation)
            {
                jr.Data = new { stat = 1, msg = "文件大于系统设置大小" };
                return Json(jr, JsonRequestBehavior.AllowGet);
            }

            if (fileExtension != "xls" && fileExtension != "xlsx")
            {
                jr.Data = new { stat = 1, msg = "请上传格式为xls与xlsx的文件" };
                return Json(jr, JsonRequestBehavior.AllowGet);
            }
            #endregion
            // The GUID name keeps concurrent uploads from overwriting each other. The original
            // extension is kept because .xls and .xlsx are different formats.
            string uploadname = "TempUNIQUE" + Guid.NewGuid().ToString();
            url = Path.Combine(url, uploadname + Path.GetExtension(fileToUpload.FileName));
            try
            {
                fileToUpload.SaveAs(url);

                // CheckMaterialData reads cells 0 to 9 of each row, which matches the count of 10
                // passed here.
                var dataList = NPOIHelper.ReadFromFile(url, 10);

                var materials = new List<Material>();

                var materialCategories = new List<MaterialCategory>();

                //检查是否是有效的导入文件
                var checkResult = CheckMaterialData(dataList, materials);
                // Any error text stops the import before a single material is added, so a file is
                // imported in full or not at all.
                if (!string.IsNullOrEmpty(checkResult))
                {
                    jr.Data = new { stat = 1, msg = checkResult };
                    return Json(jr, JsonRequestBehavior.AllowGet);
                }

                var materialCategoryList = Context.MaterialCategory.ToList();

                //添加Material
                foreach (Material m in materials )
                {
                    Context.Material.Add(m);
                }

                // All materials are written by one SaveChanges, which Entity Framework runs in a
                // single transaction. A failure leaves none of them stored and returns a generic
                // message.
                try { Context.SaveChanges(); }
                catch
                {
                    jr.Data = new { stat = 1, msg = MSG_OperationFailed };
                    return Json(jr, JsonRequestBehavior.AllowGet);
                }

                // succNum counts the materials built: rows with a code and a known unit, after the
                // duplicate checks have passed.
                jr.Data = new { stat = 0, succNum = materials.Count };
                return Json(jr, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Without a filter, the first real material in the dropdown is preselected. Index 0 is the
        /// "请选择" placeholder, so the page never opens empty while any material exists.
        /// </summary>
        [Permission(PermissionNo = "P0314")]
        public ActionResult FactoryPrice(int? sMaterialId, string sFactoryNo, string page)
        {
            // An empty factory number becomes null, so the route values and the query both receive
            // null rather than "".
            sFactoryNo = String.IsNullOrEmpty(sFactoryNo) ? null : sFactoryNo;

            var model = new FactoryPriceList();
            model.DdlMaterial = GroupedDropdownListMaterial(false, true);
            model.DdlMaterial.Insert(0, new SelectListItem() { Text = "请选择", Value = "" });
            model.DdlFactory = BindFactoryDdl(false, true);

            // For example, with no material and no factory in the request and a dropdown of
            // placeholder plus materials 7 and 9, material 7 is used.
            if (!sMaterialId.HasValue && string.IsNullOrEmpty(sFactoryNo) && model.DdlMaterial.Count > 1)
            {
                sMaterialId = int.Parse(model.DdlMaterial[1].Value);
            }
            var pagerConfig = GetPagerConfig(page);
            // The page size is fixed at 50, whatever GetPagerConfig returned.
            pagerConfig.PageSize = 50;

            // The filters go into the route values so that pager links keep them.
            model.RouterDirectory.Add("sMaterialId", sMaterialId);
            model.RouterDirectory.Add("sFactoryNo", sFactoryNo);

            ViewBag.sMaterialId = sMaterialId;
            ViewBag.sFactoryNo = sFactoryNo;

            List<QueryFactoryPrices_Result> result = new List<QueryFactoryPrices_Result>();

            // With neither filter set, no query runs and the page shows zero rows.
            if (sMaterialId.HasValue || !string.IsNullOrEmpty(sFactoryNo))
            {
                result = Context.QueryFactoryPrices(sFactoryNo, sMaterialId).ToList();
            }

            // Sorting happens in memory after the query. A chosen material sorts by MaterialSort;
            // otherwise rows sort by FactorySort.
            if (sMaterialId.HasValue)
            {
                result = result.OrderBy(x => x.MaterialSort).ToList();
            }
            else
            {
                result = result.OrderBy(x => x.FactorySort).ToList();
            }

            // The total is counted on the whole sorted list before paging. For example, 120 rows
            // at 50 per page give 3 pages.
            pagerConfig.TotalRecord = result.Count();
            model.FactoryPrices = result.ToPagedList(pagerConfig.CurrentPage, pagerConfig.PageSize);
            model.PagerConfig = pagerConfig;

            return View(model);
        }

        /// <summary>
        /// stat 0 is returned whenever the call and the save finish, and exceptions from either
        /// propagate to the caller.
        /// </summary>
        [Permission(PermissionNo = "P0314", IsJson = true)]
        public JsonResult CopyFactoryPrice(string sourceFactoryNo, string destinationFactoryNo)
        {
            JsonResult result = new JsonResult();
            Context.CopyFactoryPrice(sourceFactoryNo, destinationFactoryNo);
            Context.SaveChanges();
            result.Data = new { stat = 0 };
            return result;
        }

        [Permission(PermissionNo = "P0314", IsJson = true)]
        public JsonResult UpdateFactoryPrice(string factoryNo, int materialId, decimal? sailPrice)
        {
            JsonResult result = new JsonResult();

            Context.SetFactoryPrice(factoryNo, materialId, sailPrice);
            Context.SaveChanges();
            // The echoed price is rounded to four places, so 12.345678 comes back as 12.3457. A
            // null price stays null.
            result.Data = new { stat = 0, sailPrice = sailPrice == null ? null : (decimal?)Math.Round(sailPrice.Value, 4) };
            return result;
        }

        /// <summary>
        /// Uses the same query and sort as FactoryPrice, but without a default material and without
        /// paging, so every matching row is exported.
        /// </summary>
        [Permission(PermissionNo = "P0314")]
        public ActionResult GetFactoryPriceExcel(int? sMaterialId, int? sFactoryNo)
        {
            List<QueryFactoryPrices_Result> factoryPrices = null;

            List<QueryFactoryPrices_Result> result = new List<QueryFactoryPrices_Result>();

            if (sMaterialId.HasValue || sFactoryNo.HasValue)
            {
                result = Context.QueryFactoryPrices(sFactoryNo.HasValue ? sFactoryNo.ToString() : null, sMaterialId).ToList();
            }

            if (sMaterialId.HasValue)
            {
                result = result.OrderBy(x => x.MaterialSort).ToList();
            }
            else
            {
                result = result.OrderBy(x => x.FactorySort).ToList();
            }
            factoryPrices = result.ToList();

            #region excel导出

            string sheetName = "供应商报价单";
            HSSFWorkbook book = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();
            ISheet sheet = book.CreateSheet(sheetName);
            var w = GetCompanySettings();
            int rowOffset = 0;

            // 表头
            string tableTitles = "供应商,材料名称,单位,供应价格";
            List<int> ColumnWidths = new List<int>();
            // One width of 20 is added per title, so the four titles give four widths.
            for (int i = 0; i < tableTitles.Split(',').Count(); i++)
            {
                ColumnWidths.Add(20);
            }

            // 写入标题头和表格行列
            CreateExcelTableHeader(book, sheet, rowOffset++, tableTitles, ',', ColumnWidths, true, 10);

            // 内容
            var styleCell = book.CreateCellStyle();
            styleCell.BorderTop = BorderStyle.Thin;
            styleCell.BorderRight = BorderStyle.Thin;
            styleCell.BorderBottom = BorderStyle.Thin;
            styleCell.BorderLeft = BorderStyle.Thin;
            styleCell.VerticalAlignment = VerticalAlignment.Distributed;

            foreach (var x in factoryPrices)
            {
                // rowOffset starts at 1 because the header call took row 0, so each price lands on
                // the next row below it.
                var row = sheet.CreateRow(rowOffset++);
                int i = 0;
                row.CreateCell(i++).SetCellValue(x.FactoryName);
                row.CreateCell(i++).SetCellValue(x.MaterialName);
                row.CreateCell(i++).SetCellValue(x.UnitName);
                row.CreateCell(i++).SetCellValue(NFormat.FormatWithEmpty(x.SailPrice));
                SetEntireRowCellStyle(row, styleCell);
            }

            // 写出到客户端
            string name = String.Format("{0}_{1}.xls", sheetName, DateTime.Now.ToString("yyyyMMddHHmmss"));

            // Clearing the response drops any output buffered so far. The timestamp in the name
            // gives each export a distinct file name.
            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel";
            Response.AppendHeader("Content-Disposition", " attachment;filename=" + name);

            book.Write(ms);
            // The stream is rewound after writing. Otherwise File would read from the end and send
            // an empty download.
            ms.Seek(0, SeekOrigin.Begin);

            return File(ms, "application/vnd.ms-excel");
            #endregion
        }

        /// <summary>
        /// Validates the rows and builds a Material for every valid one, returning "" on success or
        /// the first error found. It changes the caller's list: the header row is removed, and
        /// cells 7 and 8 are overwritten when the category number is missing or unknown.
        /// </summary>
        public string CheckMaterialData(List<List<object>> customerLists, List<Material> materials)
        {
            string errStr = "";

            // Material codes already in the database are loaded once, so each row's code is
            // checked in memory.
            var existsMaterials = Context.Material.Select(p => p.Code).ToList();
            var materialCategorys
                = Context.MaterialCategory.ToList();
            var priceUnit = Context.PriceUnit.ToList();

            var countExists = new List<string>();
            var noExists = new List<string>();
            var repeatMaterials = new List<string>();
            var noPriceUnit = new List<string>();

            var loginUser = GetLoginUser().UserName;

            if (customerLists.Count < 1)
            {
                errStr = "选择第一行为空，请检查！";
                return errStr;
            }

            //检查表头
            if (Convert.ToString(customerLists[0][0]).Trim() != "物料代码" || Convert.ToString(customerLists[0][1]).Trim() != "物料名称"
                || Convert.ToString(customerLists[0][2]).Trim() != "物料描述" || Convert.ToString(customerLists[0][3]).Trim() != "物料规格"
                || Convert.ToString(customerLists[0][4]).Trim() != "产品型号" || Convert.ToString(customerLists[0][5]).Trim() != "物料单位"
                || Convert.ToString(customerLists[0][6]).Trim() != "物料属性" || Convert.ToString(customerLists[0][7]).Trim() != "物料分类号"
                || Convert.ToString(customerLists[0][8]).Trim() != "物料分类"
                || Convert.ToString(customerLists[0][9]).Trim() != "备注"
                )
            {
                // The header cells must match these ten names exactly, in this order, after
                // trimming.
                errStr = "表头：物料代码、物料名称、物料描述、物料规格、产品型号、物料单位、物料属性、物料分类号、物料分类、备注";
                return errStr;
            }

            // The header row is removed from the caller's list, so only data rows remain after
            // this call.
            customerLists.RemoveAt(0);

            //检查第二列是否存在重复 + 代码名称是否符合唯一约束 + 单位是否正确
            PriceUnit punit = null;

            foreach (var item in customerLists)
            {
                // A row with an empty code is skipped entirely. It is neither reported nor
                // imported.
                if (item[0] != null && !string.IsNullOrEmpty(item[0].ToString()))
                {
                    if (item[1] == null || string.IsNullOrEmpty(item[1].ToString()))
                    {
                        countExists.Add(item[0].ToString());
                    }
                    if (existsMaterials.FirstOrDefault(p => p == item[0].ToString()) != null)
                    {
                        repeatMaterials.Add(item[0].ToString());
                    }
                    //检测计量单位
                    punit = priceUnit.FirstOrDefault(p => p.Name == Convert.ToString(item[5]));
                    // A row whose unit name matches no PriceUnit is recorded, and no material is
                    // built from it.
                    if (punit == null)
                    {
                        noPriceUnit.Add(Convert.ToString(item[5]));
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(Convert.ToString(item[7])))
                        {
                            noExists.Add("物料：" + item[0].ToString() + " 缺少分类号，默认为【其他】");
                            // The missing number is replaced in the row itself, so the lookup at
                            // CategoryId below resolves to the 0000 category.
                            item[7] = "0000";
                            item[8] = "其他";
                        }
                        else
                        {
                            if (materialCategorys.Where(c => c.CategoryNumber == item[7].ToString()).FirstOrDefault() == null)
                            {
                                noExists.Add("物料：" + item[0].ToString() + " 分类号：" + item[7].ToString() + "不存在，分类号自动设置为0000，分类自动设置为【其他】");
                                item[7] = "0000";
                                item[8] = "其他";
                            }
                        }

                        #region 构造物料的时候，检查 - 物料是否重复添加
                        var material = new Material();
                        material.Code = Convert.ToString(item[0]);
                        material.Name = Convert.ToString(item[1]);
                        material.Description = Convert.ToString(item[2]);
                        material.Specification = Convert.ToString(item[3]);
                        material.IsActive = true;
                        material.ModelNumber = Convert.ToString(item[4]);
                        material.PriceUnitId = punit.Id;
                        material.Memo = Convert.ToString(item[9]);
                        //物料属性固定传"原材料",
                        material.Nature = "原材料";
                        // If no category numbered 0000 exists, FirstOrDefault over Ids gives 0.
                        material.CategoryId = materialCategorys.Where(c => c.CategoryNumber == item[7].ToString()).Select(c => c.Id).FirstOrDefault();
                        material.Creator = loginUser;
                        material.CreateTime = DateTime.Now;

                        // A name repeated within the file goes into the same list as codes already
                        // in the database, so both are reported under the duplicate-code message.
                        var mExists = materials.FirstOrDefault(x => x.Name == material.Name);
                        if (mExists != null)
                        {
                            repeatMaterials.Add(material.Name);
                        }

                        // The material is added even when it is a duplicate. The checks after the
                        // loop then reject the whole file.
                        materials.Add(material);
                        #endregion
                    }
                }
            }
            // Errors are reported in this fixed order, and only the first kind found is returned,
            // listing at most ten entries.
            if (repeatMaterials.Count > 0)
            {
                errStr = "物料代码重复：" + string.Join("、", repeatMaterials.Take(10));
            }
            else if (countExists.Count > 0)
            {
                errStr = "物料名称为空：" + string.Join("、", countExists.Take(10));
            }
            // Rows without a known category number go under 0000 (其他); they stop the import only when there is no such category.
            else if (noExists.Count > 0 && materialCategorys.All(c => c.CategoryNumber != "0000"))
            {
                errStr = "分类号不存在：" + string.Join("、", noExists.Take(10));
            }
            else if (noPriceUnit.Count > 0)
            {
                // Unit names are de-duplicated, so a unit missing on many rows is listed once.
                errStr = "计量单位不存在：" + string.Join("、", noPriceUnit.Distinct().Take(10));
            }
            else if (materials.Count == 0)
            {
                errStr = "没有可以导入的数据，请核对是与否已经全部存在";
            }
            else if (materials.Count > 500)
            {
                // The 500-row limit is checked last, so a file with 501 otherwise valid rows gets
                // this message.
                errStr = "数据不允许大于500条，请分批导入";
            }
            return errStr;
        }
    }
}
