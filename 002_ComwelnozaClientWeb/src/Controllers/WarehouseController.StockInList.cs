/*
 * Serves the stock-in list page by filtering, summing and paging stock-in records. The StockIn
 * action records each filter value in the model's RouterDirectory and fills the dropdown lists. It
 * then builds one query from the stock-in set, adding a condition only for each filter that was
 * supplied, and sorts it newest first. The total amount and record count come from the whole
 * filtered query, and only the current page is loaded into the model.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using MvcPager;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class WarehouseController : BaseController
    {
        /// <summary>
        /// 入库单列表
        /// </summary>
        [Permission(PermissionNo = "P0802")]
        public ActionResult StockIn(int? sType, int? sStatus, int? sPaymentStatus, int? sMaterial, int? sSupplierId, string sBeginDate, string sEndDate, string sKeywords, string page)
        {
            int? sType1 = sType;
            int? sStatus1 = sStatus;
            int? sPaymentStatus1 = sPaymentStatus;
            int? sMaterial1 = sMaterial;
            int? sSupplierId1 = sSupplierId;
            string sKeywords1 = sKeywords;
            StockInList model = new StockInList();
            PagerConfig pager = GetPagerConfig(page);
            model.RouterDirectory.Add("sType", sType1);
            model.RouterDirectory.Add("sBeginDate", sBeginDate);
            model.RouterDirectory.Add("sEndDate", sEndDate);
            model.RouterDirectory.Add("sKeywords", sKeywords1);
            model.RouterDirectory.Add("sStatus", sStatus1);
            model.RouterDirectory.Add("sPaymentStatus", sPaymentStatus1);
            model.RouterDirectory.Add("sSupplierId", sSupplierId1);
            model.RouterDirectory.Add("sMaterial", sMaterial1);
            ViewBag.sMaterial = sMaterial1;
            model.DdlType = EnumHelper.GetDdlListWithIntId(typeof(StockInType), true, "sType");
            model.DdlStatus = EnumHelper.GetDdlListWithIntId(typeof(StockInStatus), true, "sStatus");
            model.DdlSupplier = BindSupplier();
            model.DdlPaymentStatus = EnumHelper.GetDdlListWithIntId(typeof(SupplierPaymentStatus), true, "sPaymentStatus");
            model.DdlPaymentType = BidnStockInPaymentTypeDdl("PaymentType");
            // The extra payment-status option is inserted at index 3 of the list built from the
            // enum, so that list must already hold at least three items.
            model.DdlPaymentStatus.Insert(3, new SimpleItemList { ItemValue = "NoPaymentStatus", ItemText = Resources.String.System.Resources.NoPaymentStatus });
            // The always-true Where turns the set into an IQueryable, so the filtered queries
            // below can be assigned back to the same variable.
            var data = Context.StockIn.Where(t => true);
            if (!string.IsNullOrEmpty(sKeywords1))
            {
                data = data.Where(t => t.Memo.Contains(sKeywords1) || t.Operator.Contains(sKeywords1) || t.SN.Contains(sKeywords1));
            }
            if (sType1.HasValue)
            {
                data = data.Where(t => t.Type == sType1.Value);
            }
            if (sStatus1.HasValue)
            {
                data = data.Where(t => t.Status == sStatus1.Value);
            }
            if (sPaymentStatus1.HasValue)
            {
                if (sPaymentStatus1.Value == 4)
                {
                    // A payment-status filter of 4 matches records whose payment status is 1 or 2;
                    // any other value must match the status exactly.
                    data = data.Where(t => (int)t.PaymentStatus == 1 || (int)t.PaymentStatus == 2);
                }
                else
                {
                    data = data.Where(t => (int?)((int)t.PaymentStatus) == sPaymentStatus1);
                }
            }
            if (sMaterial1.HasValue)
            {
                // Keeps a record if any of its detail lines uses the chosen material.
                data = data.Where(t => t.StockInDetail.FirstOrDefault(t1 => t1.MaterialId == sMaterial1.Value) != null);
            }
            if (sSupplierId1.HasValue)
            {
                data = data.Where(t => t.SupplierId == sSupplierId1.Value);
            }
            if (!string.IsNullOrEmpty(sBeginDate))
            {
                // DateTime.Parse throws if the date text cannot be parsed.
                var sBegin = DateTime.Parse(sBeginDate);
                data = data.Where(t => t.StockInTime >= sBegin);
            }
            if (!string.IsNullOrEmpty(sEndDate))
            {
                // One day is added and compared with "<", so every record at any time on the end
                // date is included.
                var sEnd = DateTime.Parse(sEndDate).AddDays(1);
                data = data.Where(t => t.StockInTime < sEnd);
            }

            data = data.OrderByDescending(t => t.StockInTime);

            // Casting to decimal? makes the sum null instead of throwing when no record matches.
            model.TotalAmount = data.Sum(t => (decimal?)t.Amount);
            // The count is taken before paging, so it covers every matching record, not just the
            // current page.
            pager.TotalRecord = data.Count();
            model.List = data.ToPagedList(pager.CurrentPage, pager.PageSize);
            model.PagerConfig = pager;
            return View(model);
        }
    }
}
