/*
 * Builds two per-user reports of credited amounts from OrderUser rows: a summary grouped by user
 * and a detail view for one user. Each action fills in a default completion range only when all
 * four date filters are empty. It then passes the filters to a list builder and sums CtAmount into
 * TotalAmount. The summary builder narrows OrderUser rows by optional date bounds, groups them by
 * user and totals each group in the database.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class ChartController : BaseController
    {
        [Authorization]
        [Permission(PermissionNo = "P0605")]
        public ActionResult UserOrderPerformance(UserOrderPerformanceReport model)
        {
            if (string.IsNullOrEmpty(model.CBeginDate) && string.IsNullOrEmpty(model.CEndDate) &&
                string.IsNullOrEmpty(model.TBeginDate) && string.IsNullOrEmpty(model.TEndDate))
            {
                // The month is padded to two digits, so month 3 gives "03" and the start is a
                // year-month string rather than a full date.
                model.CBeginDate = string.Format("{0}-{1}", DateTime.Now.Year, DateTime.Now.Month.ToString().PadLeft(2, '0'));
                model.CEndDate = DateTime.Now.ToString("yyyy/MM/dd");
            }

            model.Items = GetUserOrderPerformaceList(model.TBeginDate, model.TEndDate, model.CBeginDate, model.CEndDate);
            // Sum over an empty list gives 0, so a range with no matches still renders a total.
            model.TotalAmount = model.Items.Sum(x => x.CtAmount);

            return View(model);
        }

        [Authorization]
        [Permission(PermissionNo = "P0605")]
        public ActionResult UserOrderPerformanceDetail(UserOrderPerformanceDetailReport model)
        {
            if (string.IsNullOrEmpty(model.CBeginDate) && string.IsNullOrEmpty(model.CEndDate) &&
                string.IsNullOrEmpty(model.TBeginDate) && string.IsNullOrEmpty(model.TEndDate))
            {
                model.CBeginDate = string.Format("{0}-{1}", DateTime.Now.Year, DateTime.Now.Month.ToString().PadLeft(2, '0'));
                model.CEndDate = DateTime.Now.ToString("yyyy/MM/dd");
            }

            // First throws when no user has this id, so an unknown UserId fails the whole request
            // before any list is built.
            model.UserName = Context.User.First(x => x.UserId == model.UserId).UserName;
            model.Items = GetUserOrderPerformaceDetailList(model.UserId, model.TBeginDate, model.TEndDate, model.CBeginDate, model.CEndDate);
            model.TotalAmount = model.Items.Sum(x => x.CtAmount);

            return View(model);
        }

        /// <summary>
        /// Get Order User Performance Report
        /// </summary>
        /// <param name="TBeginDate">Transaction Date Begin</param>
        /// <param name="TEndDate">Transaction Date End</param>
        /// <param name="CBeginDate">Completion Date Begin</param>
        /// <param name="CEndDate">Completion Date End</param>
        public List<UserOrderPerformanceItem> GetUserOrderPerformaceList(string TBeginDate, string TEndDate, string CBeginDate, string CEndDate)
        {
            // A row counts only when its order is active, the order's CtStatus is true and the
            // row's CtInvolved flag is set.
            var query = Context.OrderUser.Where(x => x.Order.IsActive && x.Order.CtStatus == true && x.CtInvolved);
            if (!string.IsNullOrEmpty(TBeginDate))
            {
                var dt = DateTime.Parse(TBeginDate);
                query = query.Where(x => x.Order.TransactionDate >= dt);
            }
            if (!string.IsNullOrEmpty(TEndDate))
            {
                // The end bound becomes the next midnight with a strict less-than, so every time
                // on the given end day is included.
                var dt = DateTime.Parse(TEndDate).AddDays(1);
                query = query.Where(x => x.Order.TransactionDate < dt);
            }
            if (!string.IsNullOrEmpty(CBeginDate))
            {
                var dt = DateTime.Parse(CBeginDate);
                query = query.Where(x => x.Order.CompletionDate >= dt);
            }
            if (!string.IsNullOrEmpty(CEndDate))
            {
                var dt = DateTime.Parse(CEndDate).AddDays(1);
                query = query.Where(x => x.Order.CompletionDate < dt);
            }

            // Users with no matching rows after filtering do not appear. UserName comes from any
            // row of the group, and CtAmount is the group's sum.
            return query.GroupBy(x => x.UserId)
                .Select(x => new UserOrderPerformanceItem()
                {
                    UserId = x.Key,
                    UserName = x.FirstOrDefault().UserName,
                    CtAmount = x.Sum(y => y.CtAmount)
                }).ToList();
        }
    }
}
