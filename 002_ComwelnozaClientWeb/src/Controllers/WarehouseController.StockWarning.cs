/*
 * Two read-only warehouse reports built on the shared Context. StockWarning finds stock rows of
 * active materials that are below their safety stock, optionally filters them by keyword, and
 * returns one page of the result. SupplierStatement fills the filter dropdowns and, when no dates
 * are given, defaults to the last month up to today. It then gets its rows from
 * GetSupplierStatementList and adds up the amount, paid and unpaid totals for the view.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Management;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using System.Web.Security;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.POIFS.FileSystem;
using MvcPager;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class WarehouseController : BaseController
    {
        #region 添加库存报警的查询功能

        [Permission(PermissionNo = "P0807")]
        public ActionResult StockWarning(string sKeywords, string page)
        {
            var stockList = new StockList();
            var pager = GetPagerConfig(page);
            // Keeps the keyword on the page model alongside the list, so the view still has the
            // filter value when it renders.
            stockList.RouterDirectory.Add("sKeywords", sKeywords);
            // Rows with no SafetyStock are excluded, and the comparison is strict: a Number of 4
            // against a SafetyStock of 5 is listed, but 5 against 5 is not.
            var q = Context.Stock.Where(t => t.Material.IsActive)
                .Where(f => f.Material.SafetyStock != null && f.Number < f.Material.SafetyStock);

            if (!string.IsNullOrEmpty(sKeywords))
            {
                q = q.Where(f => f.Material.Name.Contains(sKeywords) ||
                                 f.Material.MaterialCategory.Name.Contains(sKeywords));
            }
            // The query is ordered before paging, because LINQ to Entities needs an ordered query
            // before it can skip rows.
            var q1 = q.OrderBy(f => f.Material.CategoryId);
            // The count runs on the full filtered query, before paging, so the pager knows how
            // many records there are in total.
            pager.TotalRecord = q1.Count();
            stockList.List = q1.ToPagedList(pager.CurrentPage, pager.PageSize);
            stockList.PagerConfig = pager;

            return View(stockList);
        }
        #endregion 添加库存报警的查询功能

        #region 添加资金报表的查询功能

        [Permission(PermissionNo = "P0406")]
        public ActionResult SupplierStatement(string sBeginDate, int? sType, int? sStatus, string sEndDate, int? sSupplierId, int? sPaymentStatus)
        {
            var statementList = new SupplierStatement();
            statementList.DdlType = EnumHelper.GetDdlListWithIntId(typeof(StockInType), true, "");
            statementList.DdlStatus = EnumHelper.GetDdlListWithIntId(typeof(StockInStatus), true, "");
            statementList.DdlSupplier = BindStatementSupplier();
            statementList.DdlPaymentStatus = EnumHelper.GetDdlListWithIntId(typeof(SupplierPaymentStatus), true, "");
            // Index 3 sets where the extra "no payment needed" option (value 99) sits among the
            // entries built from the enum.
            statementList.DdlPaymentStatus.Insert(3, new SimpleItemList() { ItemText = "无需付款", ItemValue = "99" });
            if(string.IsNullOrEmpty(sBeginDate))
            {
                // AddMonths(-1) keeps the same day in the previous month, clamped to that month's
                // last day. ViewBag is only set when the value was defaulted here.
                sBeginDate = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
                ViewBag.sBeginDate = sBeginDate;
            }
            if (string.IsNullOrEmpty(sEndDate))
            {
                sEndDate = DateTime.Now.ToString("yyyy-MM-dd");
                ViewBag.sEndDate = sEndDate;
            }
            var suppliers = Context.Supplier.ToList();

            statementList.List = GetSupplierStatementList(sStatus, sBeginDate, sEndDate, sSupplierId, sPaymentStatus, sType);
            statementList.TotalAmount = statementList.List.Sum(f => f.Amount);
            // A null Paid counts as zero, so a row with Amount 100 and no Paid adds 100 to the
            // unpaid total.
            statementList.TotalPaid = statementList.List.Sum(f => f.Paid ?? 0);
            statementList.TotalUnpaid = statementList.TotalAmount - statementList.TotalPaid;

            return View(statementList);
        }
        #endregion 添加资金报表的查询功能
    }
}
