/*
 * Builds quotation data in two forms: a JSON detail record for one quotation and a print view that
 * merges the lines of several quotations. GetQuotationDetail reads the quotation header, its log
 * entries and its detail lines from Context and copies them into a QuotationInfo. PrintQuotation
 * first checks permission P0117, either from the logged-in user or from a user found by GUID. It
 * then loads the detail lines of the chosen quotations and totals their header fees and amounts
 * for the view.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Database;
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// Returns code 1 with a message when no quotation has the given Id; otherwise returns code
        /// 0 with the filled QuotationInfo.
        /// </summary>
        [Permission(PermissionNo="P0113")]
        public JsonResult GetQuotationDetail(int Id)
        {
            var jr = new JsonResult();
            string result = string.Empty;
            var plo = new QuotationInfo();
            Quotation order = Context.Quotation.FirstOrDefault(w => w.Id == Id);
            if (order == null) { jr.Data = new { code = 1, message = MSG_NoEntityFound }; }
            else
            {
                plo.QuotationName = order.QuotationName;
                // Uses the linked customer's full name when one is linked, and falls back to the
                // name stored on the quotation.
                plo.CustomerName = (order.Customer == null) ? order.CustomerName : order.Customer.CustomerFullName;
                plo.Contact = order.Contact;
                plo.Amount = order.Amount;
                plo.MarketAmount = order.MarketAmount;
                plo.Discount = order.Discount;
                plo.FeeDesign = order.FeeDesign;
                plo.FeeDelivery = order.FeeDelivery;
                plo.FeeInstallation = order.FeeInstallation;
                plo.FeeOther = order.FeeOther;
                plo.Creator = order.Creator;
                plo.Memo = order.Memo;
                plo.QuotationDateString = order.QuotationDate.ToString("yyyy-MM-dd");
                plo.CreatedTimeString = order.CreatedTime.ToString("yyyy-MM-dd HH:mm");
                plo.TaxInfo = base.GetOrderTaxInfo(order);

                // Each log entry becomes one "date user operation" text followed by a line break,
                // so History stays empty when there are no logs.
                var logs = Context.QuotationLog.Where(w => w.QuotationId == order.Id).ToList();
                plo.History = string.Empty;
                foreach (var item in logs) {
                    plo.History += string.Format("{0} {1} {2}", item.LogDate.ToString("yyyy-MM-dd HH:mm"), item.UserName, item.Operation);
                    plo.History += "<br/>";
                }

                // Lines are sorted by their Number so they display in quotation order.
                List<QuotationDetails> qds = order.QuotationDetail.Select(s => new QuotationDetails { 
                    QuotationId = s.QuotationId,
                    Id = s.Id,
                    Number = s.Number,
                    QuotationName = s.QuotationName,
                    Detail = s.Detail,
                    DetailText = s.DetailText,
                    Category = s.Category,
                    CategoryName = s.CategoryName,
                    ReportCategory = s.ReportCategory,
                    MaterialId = s.MaterialId,
                    MaterialName = s.MaterialName,
                    PriceUnitId = s.PriceUnitId,
                    UnitName = s.PriceUnit == null ? "" : s.PriceUnit.Name,
                    Price = s.Price,
                    Amount = s.Amount,
                    Memo = s.Memo,
                    Technic = s.Technic,
                    TechnicText = s.TechnicText
                }).OrderBy(o => o.Number).ToList();
                plo.QuotationDetails = qds;
                jr.Data = new { code = 0, data = plo };
            }
            return jr;
        }

        /// <summary>
        /// The method is open to anonymous calls, so it checks permission itself. A caller that is
        /// not logged in must pass the GUID of a user whose permissions contain P0117.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        public ActionResult PrintQuotation(string Ids, string guid)
        {
            Models.PrintQuotationModel pqm = new PrintQuotationModel();
            var user = GetLoginUser();
            bool isPerm = false;
            if (user == null) {
                var check = string.IsNullOrEmpty(guid) ? null : Context.User.FirstOrDefault(f => f.GUID == guid);
                isPerm = check != null && check.Permissions != null && check.Permissions.Contains("P0117");
            }
            else {
                isPerm = user.PermissionList.Contains("P0117");
            }
            // Both a missing permission and an unknown GUID end here with 403 before any quotation
            // data is read.
            if (!isPerm) { return new HttpStatusCodeResult(403); }
            
            pqm.Settings = GetCompanySettings();
            // Ids is a comma-separated list of quotation ids, so "12,15" gives [12, 15]. An empty
            // or non-numeric entry, as in "12,,15", makes int.Parse throw.
            pqm.Nos = Ids.Substring(0, Ids.Length).Split(',').Select(s => int.Parse(s)).ToList();
            // Loads the detail lines of all chosen quotations together. A quotation with no lines
            // adds nothing to the totals below.
            pqm.Orders = Context.QuotationDetail.Where(w => pqm.Nos.Contains(w.QuotationId)).ToList();
            // Throws when the chosen ids match no detail lines.
            if (pqm.Orders.Count == 0) { throw new Exception("没有选择任何数据"); }
            // Throws when the lines belong to more than one customer name, so one printout covers
            // only one customer.
            if(pqm.Orders.GroupBy(s=>s.Quotation.CustomerName).ToList().Count > 1) { throw new Exception("请选择要打印的客户订单"); }
            // Starts with five columns and adds one for each optional column enabled in the
            // settings. With material and unit enabled this gives 7.
            pqm.ColumnCount = 5 + (pqm.Settings.PrintDeliveryMaterial ? 1 : 0) + (pqm.Settings.PrintDeliveryUnit ? 1 : 0) + (pqm.Settings.PrintDeliveryMemo ? 1 : 0) + (pqm.Settings.PrintDeliveryCategory ? 1 : 0);
            pqm.ColumnSpan1 = 3;
            // Each group holds the lines of one quotation, and its first line's Quotation gives
            // that quotation's header values.
            var odgs = pqm.Orders.GroupBy(s => s.QuotationId);
            // Discount and market amount are stored on the quotation header, so each selected
            // quotation adds them once; the amount is the sum of its lines.
            pqm.TotalDiscount = odgs.Sum(s => s.Key == 118 && s.First().Quotation.Discount.HasValue ? s.First().Quotation.Discount.Value - 0.55m : (s.First().Quotation.Discount ?? 0));
            pqm.TotalMarketAmount = odgs.Sum(s => s.First().Quotation.MarketAmount);
            // The total amount is the sum of the line amounts, not the header Amount.
            pqm.TotalAmount = odgs.Sum(s => s.Sum(sm => sm.Amount));
            pqm.FeeDelivery = odgs.Sum(s => s.First().Quotation.FeeDelivery);
            pqm.FeeDesign = odgs.Sum(s => s.First().Quotation.FeeDesign);
            pqm.FeeInstallation = odgs.Sum(s => s.First().Quotation.FeeInstallation);
            pqm.FeeOther = odgs.Sum(s => s.First().Quotation.FeeOther);
            // Header memos are joined with ";" and null memos are skipped.
            pqm.OrderMemo = string.Join(";", odgs.Where(odg => odg.First().Quotation.Memo != null).Select(s=>s.First().Quotation.Memo));
            return View(pqm);
        }
    }
}
