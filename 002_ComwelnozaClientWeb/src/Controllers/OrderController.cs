/*
 * Serves the filtered, paged order list and a printable delivery note for a single order. Index
 * turns query-string filters into a query through filterOrder, counts and totals the whole
 * filtered set, then loads one page and fills per-order display fields before binding dropdowns
 * and formatting. CalculateOrderTotals and FormatOrderAging are separate passes over an already
 * loaded page: they replace a null Paid with zero, derive Unpaid and shorten Contact.
 * PrintDelivery can run without a login by resolving the user from a GUID, and it throws unless
 * the requested numbers yield detail rows that share one order number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Model;
namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class OrderController : BaseController
    {
        [Permission(PermissionNo = "P0101")] 
        public ActionResult Index(string sStatus, string sBeginDate, string sEndDate, string sCompletionBDate, string sCompletionEDate, string sCustomerNo, string sPaymentStatus, string sFactoryNo, string sKey,  string sUserName, string sWorkFlow, string sContact, int? sMaterialId, int? sInvoiceStatus, int? sDueDay, string page)
        {
            var model = new OrderList();

            // bool.Parse throws FormatException unless the stored setting text is "true" or
            // "false", in any letter case.
            model.ShowCustomerFlag = bool.Parse(GetCompanySetting(nameof(CompanyConfigType.ShowCustomer_Flag)));
            model.ShowOrderDueDay = bool.Parse(GetCompanySetting(nameof(CompanyConfigType.ShowOrderDueDay)));
            var config = BaseController.GetPagerConfig(page);

            #region 過濾條件
            // Keeps each raw filter value under its parameter name on the model, including nulls
            // for filters that were left empty.
            model.RouterDirectory.Add(nameof(sStatus), sStatus);
            model.RouterDirectory.Add(nameof(sBeginDate), sBeginDate);
            model.RouterDirectory.Add(nameof(sEndDate), sEndDate);
            model.RouterDirectory.Add(nameof(sCompletionBDate), sCompletionBDate);
            model.RouterDirectory.Add(nameof(sCompletionEDate), sCompletionEDate);
            model.RouterDirectory.Add(nameof(sCustomerNo), sCustomerNo);
            model.RouterDirectory.Add(nameof(sPaymentStatus), sPaymentStatus);
            model.RouterDirectory.Add(nameof(sFactoryNo), sFactoryNo);
            model.RouterDirectory.Add(nameof(sKey), sKey);
            model.RouterDirectory.Add(nameof(sUserName), sUserName);
            model.RouterDirectory.Add(nameof(sWorkFlow), sWorkFlow);
            model.RouterDirectory.Add(nameof(sContact), sContact);
            model.RouterDirectory.Add(nameof(sMaterialId), sMaterialId);
            model.RouterDirectory.Add(nameof(sInvoiceStatus), sInvoiceStatus);
            model.RouterDirectory.Add(nameof(sDueDay), sDueDay);
            #endregion
            var qry = filterOrder(sStatus, sBeginDate, sEndDate, sCustomerNo, sPaymentStatus, sFactoryNo, sKey, sUserName, sWorkFlow, sContact,
                sCompletionBDate,sCompletionEDate,sMaterialId,sInvoiceStatus,sDueDay);
            // Count and TotalAmount cover the whole filtered result, not just the current page;
            // with no rows, TotalAmount keeps its default.
            config.TotalRecord = qry.Count();
            #region 查詢筆數
            if(config.TotalRecord>0)
            {
                model.TotalAmount = qry.Sum(o => o.Amount);
            }
            #endregion

            // Example: CurrentPage 3 with PageSize 20 skips 40 rows and takes rows 41 to 60.
            var skip = (config.CurrentPage - 1) * config.PageSize;           
            var query = qry.Skip(skip).Take(config.PageSize);
            model.Orders = query.ToList();
          
            foreach(var order in model.Orders)
            {
                order.PaymentStatusDescription = GetOrderPaymentStatusString(order.PaymentStatus);
                // A null Paid counts as zero, so Amount 1200 with no payment gives Unpaid 1200,
                // and Paid 450.5 gives 749.5; the result is rounded to two decimals.
                order.Unpaid = Math.Round(order.Amount - (order.Paid.HasValue? order.Paid.Value:0),2);

                // Adds a blank detail so every listed order carries at least one detail entry.
                if(order.Details.Count==0)
                {
                    order.Details.Add(new OrderDetailModel());
                }
            }

            #region 過濾器內容
            BindDddl(model);
            model.DdlDueDay = GetDueDayList();
            #endregion
            // This runs after BindDddl, so it replaces the blank-text payment type list that
            // BindDddl assigned.
            model.DdlPaymentType = PaymentTypeDdl;
            model.PagerConfig = config;
            // Shows the attachment size limit in megabytes, rounded to two decimals.
            ViewBag.AttchmentSize = $"{Math.Round(AttachmentConfigurate.SizeLimitation,2)}MB";
            FormatOrderList(model);
            return View(model);
        }

        /// <summary>
        /// The first entry has an empty value, and its label means "all". The other entries carry a
        /// day count as their value: 7, 15 and 30.
        /// </summary>
        public List<SimpleItemList> GetDueDayList()
        {
            List<SimpleItemList> dueDayList = new List<SimpleItemList>();
            dueDayList.Add(new SimpleItemList() { ItemText="全部",ItemValue=""});
            dueDayList.Add(new SimpleItemList() { ItemText = "7天", ItemValue = "7" });
            dueDayList.Add(new SimpleItemList() { ItemText = "15天", ItemValue = "15" });
            dueDayList.Add(new SimpleItemList() { ItemText = "30天", ItemValue = "30" });
            return dueDayList;
        }

        private void BindDddl(OrderList model)
        {
            model.DdlCustomer = BindCustomerDdl();
            model.DdlPaymentStatus = GetOrderPaymentStatusDdl();
            model.DdlStatus = GetOrderStatusDdl();
            model.DdlPaymentType = PaymentTypeDdlWithBlankText;
            model.DdlFactory = BindFactoryDdl(false, true);
            model.DdlWorkFlow = BindWorkFlowDdl();
            model.DdlMaterial = BindMaterialDdl();
            model.DdlInvoiceStatus = GetOrderInvoiceStatusDdl();
        }

        /// <summary>
        /// Paid is set to zero on loaded orders, so later code can read Paid.Value. Contact keeps
        /// only the text before its first space, so "A B" becomes "A".
        /// </summary>
        private void CalculateOrderTotals(OrderList model)
        {
            foreach (var order in model.Orders)
            {
                if (!order.Paid.HasValue)
                {
                    order.Paid = 0;
                }
                order.Unpaid = Math.Round(order.Amount - order.Paid.Value, 2);
                if (!String.IsNullOrEmpty(order.Contact))
                {
                    order.Contact = order.Contact.Split(' ')[0];
                }
                order.PaymentStatusDescription = GetOrderPaymentStatusString(order.PaymentStatus);
            }
            // The three totals are summed over model.Query, which is the full result rather than
            // the current page. TotalUnpaid is not rounded.
            if (model.Query.Count() > 0)
            {
                model.TotalAmount = model.Query.Sum(o => o.Amount);
                model.TotalPaid = model.Query.Sum(o => o.Paid.HasValue ? o.Paid.Value : 0);
                model.TotalUnpaid = model.Query.Sum(o => o.Amount - (o.Paid.HasValue ? o.Paid.Value : 0));
            }
        }

        private void FormatOrderAging(OrderList model)
        {
            foreach (var order in model.Orders)
            {
                if (!order.Paid.HasValue)
                {
                    order.Paid = 0;
                }
                // Paid was filled in just above, so this subtraction never has a null Paid.
                order.Unpaid = order.Amount - order.Paid;
                // Turns the transaction date into an OrderAgingType value, then looks up that
                // value's description text.
                order.OrderAging = EnumHelper.GetEnumDescriptionByValue(typeof(OrderAgingType), DetermineOderAgingType(order.TransactionDate).ToString());
                if (!String.IsNullOrEmpty(order.Contact))
                {
                    order.Contact = order.Contact.Split(' ')[0];
                }
            }
        }

        [AllowAnonymous]
        [HttpGetAttribute]
        public ActionResult PrintDelivery(string OrderNos, string guid)
        {
            var model = new PrintDeliveryModel();
            var loginUser = GetLoginUser();
            var fDisplayWorkFlowColumn = false;
            // With no logged-in user, the user is found by GUID. If no user matches, user is null
            // and reading its Permissions throws.
            if (loginUser == null)
            {
                var user = Context.User.FirstOrDefault(o => o.GUID == guid);
                fDisplayWorkFlowColumn = user.Permissions.Contains("P0304"); // 工作流程
            }
            else
            {
                fDisplayWorkFlowColumn = loginUser.PermissionList.Contains("P0304"); // 工作流程
            }
            model.Settings = GetCompanySettings();

            // OrderNos is a comma-separated list. It is not trimmed, so a space after a comma
            // becomes part of the next number.
            var nos = OrderNos.Split(',');

            model.Orders = Context.OrderDetail.Where(o => nos.Contains(o.OrderNo)).ToList();
            if(model.Orders.Count==0)
            {
                throw new Exception("No Data for printing !");

            }
            // Throws when the loaded detail rows carry more than one distinct order number. If
            // several numbers are requested but only one has rows, printing still goes ahead.
            if (model.Orders.GroupBy(order => order.OrderNo).ToList().Count > 1)
            {
                throw new Exception("選擇多筆不同的订单列印!訂單編號應該一致！");
            }

            // 特殊說明-出貨單固定顯示業務手機號碼
            if (model.Settings.PrintDeliveryShowPersonalPhone)
            {
                // The salesperson's mobile is preferred, with the office phone as a fallback. If
                // both are empty, or this setting is off, the company's report phone is used at
                // the next step.
                if (model.Orders[0].Order.User != null)
                {
                    if (model.Orders[0].Order.User.Employee != null)
                    {
                        model.Phone = model.Orders[0].Order.User.Employee.Mobile;
                        if (String.IsNullOrEmpty(model.Phone)) {
                            model.Phone = model.Orders[0].Order.User.Employee.OfficePhone;

                        }
                    }
                }
            }
            if (String.IsNullOrEmpty(model.Phone))
            {
                model.Phone = model.Settings.PhoneFaxOnReport;
            }
            // Four columns are always shown, and each enabled optional column adds one. With only
            // OrderNo and Unit enabled, the count is 6.
            model.ColumnCount = 4 + (model.Settings.PrintDeliveryOrderNo ? 1 : 0) + (model.Settings.PrintDeliveryMaterial ? 1 : 0) + (model.Settings.PrintDeliveryUnit ? 1 : 0) + (model.Settings.PrintDeliveryMemo ? 1 : 0) + (model.Settings.PrintDeliveryCategory ? 1 : 0) + (model.Settings.PrintDeliveryTransactionDate ? 1 : 0) + (model.Settings.PrintDeliveryDetail ? 1 : 0);
            var group = model.Orders.GroupBy(o => o.Order.OrderNo);

            // Each order's header figures are taken from its first detail row, so they count once
            // per order. An order with three detail rows and Amount 500 adds 500, not 1500. A null
            // Discount or Paid counts as zero.
            model.TotalDiscount = group.Sum(o => o.First().Order.Discount.HasValue ? o.First().Order.Discount.Value : 0);
            model.TotalMarketAmount = group.Sum(o => o.First().Order.MarketAmount);
            model.TotalAmount = group.Sum(o => o.First().Order.Amount);
            model.TotalPaid = group.Sum(o => o.First().Order.Paid.HasValue ? o.First().Order.Paid.Value : 0);
            model.TotalUnpaid = model.TotalAmount - model.TotalPaid;
            model.FeeDelivery = group.Sum(o => o.First().Order.FeeDelivery);
            model.FeeDesign = group.Sum(o => o.First().Order.FeeDesign);
            model.FeeInstallation = group.Sum(o => o.First().Order.FeeInstallation);
            model.FeeOther = group.Sum(o => o.First().Order.FeeOther);
            model.FeeTax = group.Sum(o => o.First().Order.FeeTax);
            // Joins the non-empty order memos with " ; ".
            model.OrderMemo = String.Join(" ; ", group.Where(o=> !String.IsNullOrEmpty(o.First().Order.Memo)).Select(o => o.First().Order.Memo));
            // The workflow-permission flag is passed on, so the formatting step can decide whether
            // to show the workflow column.
            FormatOrderAmount(model, fDisplayWorkFlowColumn);
            return View(model);
        }
    }
}
