/*
 * Builds a downloadable legacy .xls installation sheet for one or more orders and serves the order
 * aging page. PrintInstallationExcel loads every detail line of the requested orders. It then
 * chooses its columns from company print settings and writes a fixed sequence of full-width merged
 * rows: title, address, print info, customer, address and memo. A header row, one row per detail
 * line, an optional order memo row and a signature row follow. The rows are written in that order
 * by advancing iCurRowIndex. OrderAging builds a filtered order query, counts and totals it, takes
 * one page and adds display fields. It then keeps the route values in session.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionResult PrintInstallationExcel(string OrderNos, string installMemo, string deliveryAddress)
        {
            // Substring over the full length keeps the whole string, so the split yields each
            // comma-separated order number. A null OrderNos throws here, before any query runs.
            string[] Nos = OrderNos.Substring(0, OrderNos.Length).Split(',');
            PrintDeliveryModel dm = new PrintDeliveryModel();
            // Contains on the array becomes a SQL IN list. The result holds every detail line of
            // every listed order, with lines of different orders mixed in one list.
            dm.Orders = Context.OrderDetail.Where(s => Nos.Contains(s.OrderNo)).ToList();
            // Returning 404 when nothing matches is required, because the header rows below read
            // dm.Orders[0].
            if (!dm.Orders.Any())
            {
                return HttpNotFound();
            }
            CompanySetting company = GetCompanySettings();

            string sheetname = "安装单";
            HSSFWorkbook workBook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();
            ISheet sheet = workBook.CreateSheet(sheetname);

            List<string> columnHeader = new List<string>();
            List<int> columnWidth = new List<int>();
            // The three fixed columns are product name, spec and quantity, and each enabled
            // optional column adds one. For example, with all five options on, the count is 8,
            // equal to columnHeader.Count. The title and footer merges span 0 to totalColumn - 1,
            // so this count must stay in step with the headers.
            int totalColumn = 3 ;

            // Optional columns are added here in the same order the data loop writes cells.
            // Reordering one without the other shifts values under the wrong headers.
            if (company.PrintInstallOrderNo)
            {//是否打印货单号
                columnHeader.Add("货单号");
                columnWidth.Add(20);
                totalColumn++;
            }

            if (company.PrintInstallCategory)
            {//是否打印项目
                columnHeader.Add("项目");
                columnWidth.Add(15);
                totalColumn++;
            }

            columnHeader.Add("商品名");
            columnWidth.Add(20);

            columnHeader.Add("规格及规格");
            columnWidth.Add(60);

            if (company.PrintInstallMaterial)
            {//是否打印材质
                columnHeader.Add("材质");
                columnWidth.Add(20);
                totalColumn++;
            }

            if (company.PrintInstallUnit)
            {//是否打印单位
                columnHeader.Add("单位");
                columnWidth.Add(8);
                totalColumn++;
            }
            columnHeader.Add("数量");
            columnWidth.Add(8);

            if (company.PrintInstallMemo)
            {//是否打印配送备注
                columnHeader.Add("备注");
                columnWidth.Add(20);
                totalColumn++;
            }


            // A setting such as " 12px " becomes 12 points, and the same size feeds the header
            // row. Any other non-numeric text makes short.Parse throw.
            short commonFontPoint = short.Parse(company.PrintCommonFontSize.Trim().Replace("px", ""));
            IFont commonFont = workBook.CreateFont();
            commonFont.FontHeightInPoints = commonFontPoint;
            ICellStyle commonSheetStyle = workBook.CreateCellStyle();
            commonSheetStyle.SetFont(commonFont);

            //增加对象
            int iCurRowIndex = 0;//从零开始

            #region 公司显示
            //合并单元格 参数：起始行，结束行，起始列，结束列  
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(iCurRowIndex, iCurRowIndex, 0, totalColumn - 1));

            ICellStyle companyTitleStyle = workBook.CreateCellStyle();
            IFont companyTitleFont = workBook.CreateFont();
            companyTitleFont.Boldweight = (short)FontBoldWeight.Bold;
            companyTitleFont.FontHeightInPoints = 16;
            companyTitleStyle.SetFont(companyTitleFont);
            //创建此开始行
            sheet.CreateRow(iCurRowIndex++).CreateCell(0).SetCellValue(company.CompanyNameOnReport + " (安装单)");
            // The post-increment has already moved iCurRowIndex past the row just created, so
            // iCurRowIndex - 1 addresses that row. The same pattern repeats for every row below.
            sheet.GetRow(iCurRowIndex - 1).HeightInPoints = 24;
            sheet.GetRow(iCurRowIndex - 1).GetCell(0).CellStyle = companyTitleStyle;
            //Excel赋值
            sheet.CreateRow(iCurRowIndex++).CreateCell(0).SetCellValue(string.Format("地址:{0} 电话/传真:{1}", company.AddressOnReport, company.PhoneFaxOnReport));
            SetExcelRowStyle(sheet.GetRow(iCurRowIndex - 1), totalColumn, commonSheetStyle);
            //合并单元格 参数：起始行，结束行，起始列，结束列  
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(iCurRowIndex - 1, iCurRowIndex - 1, 0, totalColumn - 1));
            #endregion


            #region 安装单要求的脚注

            // The next rows take the delivery type, customer short name and contact from the first
            // detail line's order only. When several orders are printed, the other orders' values
            // do not appear. Address and memo come from the request parameters instead.
            ICellStyle commonSheetStyle2 = workBook.CreateCellStyle();
            commonSheetStyle2.SetFont(commonFont);
            commonSheetStyle2.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;

            //创建一行
            sheet.CreateRow(iCurRowIndex++).CreateCell(0).SetCellValue(string.Format("打印时间：{0}           {1}", DateTime.Now.ToString("yyyy年MM月dd日"), dm.Orders[0].Order.DeliveryType));
            SetExcelRowStyle(sheet.GetRow(iCurRowIndex - 1), totalColumn, commonSheetStyle);
            //合并单元格 参数：起始行，结束行，起始列，结束列  
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(iCurRowIndex - 1, iCurRowIndex - 1, 0, totalColumn - 1));
            //创建一行
            sheet.CreateRow(iCurRowIndex++).CreateCell(0).SetCellValue(string.Format("客户：{0}           联系人：{1}", dm.Orders[0].Order.Customer.CustomerShortName, dm.Orders[0].Order.Contact));
            SetExcelRowStyle(sheet.GetRow(iCurRowIndex - 1), totalColumn, commonSheetStyle);
            //合并单元格 参数：起始行，结束行，起始列，结束列  
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(iCurRowIndex - 1, iCurRowIndex - 1, 0, totalColumn - 1));
            //创建一行
            sheet.CreateRow(iCurRowIndex++).CreateCell(0).SetCellValue(string.Format("地址：{0}", deliveryAddress));
            SetExcelRowStyle(sheet.GetRow(iCurRowIndex - 1), totalColumn, commonSheetStyle);
            //合并单元格 参数：起始行，结束行，起始列，结束列  
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(iCurRowIndex - 1, iCurRowIndex - 1, 0, totalColumn - 1));
            //创建一行
            sheet.CreateRow(iCurRowIndex++).CreateCell(0).SetCellValue(string.Format("备注：{0}", installMemo));
            SetExcelRowStyle(sheet.GetRow(iCurRowIndex - 1), totalColumn, commonSheetStyle);
            //合并单元格 参数：起始行，结束行，起始列，结束列  
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(iCurRowIndex - 1, iCurRowIndex - 1, 0, totalColumn - 1));
            #endregion

            #region 表格合并单元格（如果需要加日期 或其他，可以在这里加,记录起始行）

            #region 添加表头标题
            // Header texts are joined with commas and the same separator is passed on, while
            // columnWidth is supplied in the matching order.
            string tableHeader = string.Join(",", columnHeader);
            CreateExcelTableHeader(workBook, sheet, iCurRowIndex++, tableHeader, ',', columnWidth, false, commonFontPoint);
            #endregion

            #endregion

            #region 主体体验表格
            // Data rows wrap long text such as the spec column and are vertically centred, with
            // thin borders on all sides.
            ICellStyle tableRowStyle = workBook.CreateCellStyle();
            tableRowStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            tableRowStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            tableRowStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            tableRowStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            tableRowStyle.WrapText = true;
            tableRowStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            tableRowStyle.SetFont(commonFont);

            // This style is used for the order memo row and differs from tableRowStyle only in not
            // wrapping text.
            ICellStyle tableRowStyleCenter = workBook.CreateCellStyle();
            tableRowStyleCenter.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            tableRowStyleCenter.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            tableRowStyleCenter.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            tableRowStyleCenter.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            tableRowStyleCenter.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            tableRowStyleCenter.SetFont(commonFont);

            foreach (OrderDetail d in dm.Orders)
            {//增加数据
                // Each detail line becomes one sheet row, in the order the query returned them.
                IRow dataRow = sheet.CreateRow(iCurRowIndex++);//从那开始行数据
                int iCellIndex = 0;//每行格子开始

                if (company.PrintInstallOrderNo)
                {//是否打印货单号
                    dataRow.CreateCell(iCellIndex++).SetCellValue(d.OrderNo);
                }
                if (company.PrintInstallCategory)
                {//是否打印项目
                    dataRow.CreateCell(iCellIndex++).SetCellValue(d.Category);
                }
                dataRow.CreateCell(iCellIndex++).SetCellValue(d.OrderName);
                dataRow.CreateCell(iCellIndex++).SetCellValue(d.DetailText);
                if (company.PrintInstallMaterial)
                {//是否打印材质
                    // A line with no material or no price unit gets an empty cell instead of a
                    // name.
                    dataRow.CreateCell(iCellIndex++).SetCellValue(d.Material == null ? "" : d.Material.Name);
                }
                if (company.PrintInstallUnit)
                {//是否打印单位
                    dataRow.CreateCell(iCellIndex++).SetCellValue(d.PriceUnit == null ? "" : d.PriceUnit.Name);
                }
                dataRow.CreateCell(iCellIndex++).SetCellValue(NFormat.Fix0or2Decimal(d.Number));//数量
                if (company.PrintInstallMemo)
                {//是否打印配送备注
                    dataRow.CreateCell(iCellIndex++).SetCellValue(d.Memo);
                }

                SetEntireRowCellStyle(dataRow, tableRowStyle);//设置所有该行的所有格子的样式
            }
            #endregion

            #region 计算合计 和 打印 每个项目聚合结果
            // Totals live on the order, so every detail line of an order carries the same values.
            // Summing the first line per OrderNo counts each order once. For example, an order of
            // three lines with Amount 100 adds 100, not 300.
            var gOrder = dm.Orders.GroupBy(s => s.OrderNo);
            dm.TotalDiscount = gOrder.Sum(s => s.First().Order.Discount ?? 0);
            dm.TotalMarketAmount = gOrder.Sum(s => s.First().Order.MarketAmount);
            dm.TotalAmount = gOrder.Sum(s => s.First().Order.Amount);
            // A null Paid counts as 0, so TotalUnpaid is Amount minus what has actually been
            // recorded as paid.
            dm.TotalPaid = gOrder.Sum(s => s.First().Order.Paid.HasValue ? s.First().Order.Paid.Value : 0);
            dm.TotalUnpaid = dm.TotalAmount - dm.TotalPaid;
            // Only orders with a non-null memo contribute. Two orders with memos "A" and "B" give
            // "A|B".
            dm.OrderMemo = string.Join("|", gOrder.Where(s => s.First().Order.Memo != null).Select(s => s.First().Order.Memo));

            if (company.PrintInstallOrderMemo)
            {
                sheet.CreateRow(iCurRowIndex++).CreateCell(0).SetCellValue("订单备注：" + dm.OrderMemo);
                SetEntireRowCellStyle(sheet.GetRow(iCurRowIndex - 1), tableRowStyleCenter, totalColumn);//设置所有该行的所有格子的样式
                //合并单元格 参数：起始行，结束行，起始列，结束列  
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(iCurRowIndex - 1, iCurRowIndex - 1, 0, totalColumn - 1));
            }

            #endregion

            #region 底部
            // An 8-point blank spacer row separates the table from the signature line.
            sheet.CreateRow(iCurRowIndex++);
            sheet.GetRow(iCurRowIndex - 1).HeightInPoints = 8;//空行
            //合并单元格 参数：起始行，结束行，起始列，结束列  
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(iCurRowIndex - 1, iCurRowIndex - 1, 0, totalColumn - 1));

            IRow signRow = sheet.CreateRow(iCurRowIndex++);
            int kCellIndex = 0;
            signRow.CreateCell(kCellIndex++).SetCellValue("签名：");
            SetExcelRowStyle(sheet.GetRow(iCurRowIndex - 1), totalColumn, commonSheetStyle);
            //合并单元格 参数：起始行，结束行，起始列，结束列  
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(iCurRowIndex - 1, iCurRowIndex - 1, 0, totalColumn - 1));

            // The file name carries a timestamp to the second, for example 安装单-20240101093000.xls.
            var sResultName = String.Format("{0}-{1}.xls", sheetname, DateTime.Now.ToString("yyyyMMddHHmmss"));

            #endregion
            ////输出到客户端
            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + sResultName);
            // The workbook is written to memory and rewound to the start. Without the Seek, File
            // would read from the end of the stream and send an empty body.
            workBook.Write(ms);
            ms.Seek(0, SeekOrigin.Begin);
            return File(ms, "application/vnd.ms-excel");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Utilities.Permission(PermissionNo = "P0408")]
        public ActionResult OrderAging(string sCustomerNo, string sCustomerName, string sContact, Int32? sOrderAging, string page)
        {

            // The dropdown lists are filled on every request, so the view can redisplay the
            // filters along with the results.
            var qm = new Com._welnoza.ClientWeb.Models.OrderAging();
            qm.DdlAging = GetOrderAgingDdl();
            qm.DdlCustomer = BindCustomerDdl();

            PagerConfig pager = GetPagerConfig(page);

            //路由
            qm.RouterDirectory.Add("sCustomerNo", sCustomerNo);
            // These route values drive the pager links and are also what gets kept in session at
            // the end.
            qm.RouterDirectory.Add("sCustomerName", sCustomerName);
            qm.RouterDirectory.Add("sContact", sContact);
            qm.RouterDirectory.Add("sOrderAging", sOrderAging);

            ////构造查询条件，并执行查询
            qm.Query = GetOrders(sCustomerNo, sContact, sCustomerName, sOrderAging);

            ////计算翻页信息
            pager.TotalRecord = qm.Query.Count();

            // Summing is skipped on an empty result, because an Entity Framework Sum over no rows
            // fails on the SQL null for a non-nullable column. TotalAmount then keeps its default.
            if (pager.TotalRecord > 0)
            {
                qm.TotalAmount = qm.Query.Sum(s => s.Amount);
            }

            // CurrentPage is 1-based. Page 3 with a page size of 20 skips 40 rows and takes the
            // next 20.
            var skipCount = (pager.CurrentPage - 1) * pager.PageSize;
            var pageQuery = qm.Query.Skip(skipCount).Take(pager.PageSize);

            //获得分页数据
            qm.Orders = pageQuery.ToList();
            foreach (OrderInfo o in qm.Orders)
            {
                o.PaymentStatusDescription = GetOrderPaymentStatusString(o.PaymentStatus);
                // A null Paid is treated as 0 and the difference is rounded to cents. For example,
                // 120.50 - 100 gives 20.50.
                o.Unpaid = Math.Round(o.Amount - (o.Paid.HasValue ? o.Paid.Value : 0), 2);
                // The aging bucket is derived from the transaction date. Its ToString form is used
                // to look up the description text displayed for that OrderAgingType member.
                o.OrderAging = EnumHelper.GetEnumDescriptionByValue(typeof(OrderAgingType), DetermineOderAgingType(o.TransactionDate).ToString());
            }

            qm.PagerConfig = pager;

            // 保存本次查询条件
            SaveOrderAgingQueryModel(qm);

            return View(qm);

        }

        /// <summary>
        /// 在会话中保存订单账龄的查询条件
        /// </summary>
        private void SaveOrderAgingQueryModel(Com._welnoza.ClientWeb.Models.OrderAging model)
        {
            // Only the route values are stored, not the query results, under the key
            // OrderAgingQueryModel. Each visit overwrites the previous search.
            Session["OrderAgingQueryModel"] = model.RouterDirectory;
        }
    }
}
