/*
 * Builds a list of active, approved orders for a chart, each with its workflow steps and order
 * detail rows, sorted by transaction date. One LINQ query over the context's orders is composed
 * first. Optional filters are then appended for transaction and completion date ranges, payment
 * status, a user who appears in any workflow step, and a workflow number. After the query runs,
 * each item gets a payment status description and an unpaid amount, both computed in memory.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Collections.Generic;
using System.Data.Entity;
using Com._welnoza.ClientWeb.Models;

using Com._welnoza.ClientWeb.Database;

using Com._welnoza.ClientWeb.Utilities;

namespace Com._welnoza.ClientWeb.Controllers {
    public partial class ChartController : BaseController {
        /// <summary>
        /// A null or empty date string, or a null number, skips its filter. Non-empty date strings
        /// go through DateTime.Parse, so an unreadable value throws before the database is queried.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        List<UDPItem> GetUDPItems(string transactionFrom, string transactionTo, string completionFrom, string completionTo, int? paymentStatus, int? filterUserId, int? filterWorkflowNo) {

            List<UDPItem> models;

            int? userId = filterUserId;
            int? workflowNo = filterWorkflowNo;

            // The query is deferred, so each Where added below narrows the same database query,
            // which only runs at the ToList call.
            var query = (from v in Context.Order
                         where v.IsActive &&
                         v.Approved
                         select new UDPItem()
                         {
                             WorkFlowNo = v.WorkFlowNo,
                             OrderNo = v.OrderNo,
                             CustomerName = v.Customer.CustomerShortName,
                             OrderName = v.OrderName,
                             Amount = v.Amount,
                             MarketAmount = v.MarketAmount,
                             Discount = v.Discount,
                             FeeDelivery = v.FeeDelivery,
                             FeeDesign = v.FeeDesign,
                             FeeInstallation = v.FeeInstallation,
                             FeeOther = v.FeeOther,
                             FeeTax = v.FeeTax,
                             Paid = v.Paid,
                             PaymentStatus = v.PaymentStatus,
                             TransactionDate = v.TransactionDate,
                             CompletionDate = v.CompletionDate,
                             OrderStatus = v.OrderStatus.StatusName,
                             Steps = (from xx in v.OrderFlow
                                      select new UDPItemSteps()
                                      {
                                          EndDate = xx.EndDate,
                                          UserId = xx.UserId,
                                          UserName = xx.UserName,
                                          WorkFlowStepNo = xx.WorkFlowStepNo
                                      }).ToList(),
                             OrderDetail = v.OrderDetail.ToList()
                         });

            if (!string.IsNullOrEmpty(transactionFrom)) {
                var startDate = DateTime.Parse(transactionFrom);
                query = query.Where(x => x.TransactionDate >= startDate);
            }
            if (!string.IsNullOrEmpty(transactionTo)) {
                var finishedDate = DateTime.Parse(transactionTo);
                // The "to" date is parsed as midnight. Adding a day and subtracting a millisecond
                // moves it to 23:59:59.999 of that day, so the whole end day is included.
                finishedDate = finishedDate.AddDays(1);
                finishedDate = finishedDate.AddMilliseconds(-1);
                query = query.Where(x => x.TransactionDate <= finishedDate);
            }
            if (!string.IsNullOrEmpty(completionFrom)) {
                var startDate = DateTime.Parse(completionFrom);
                query = query.Where(x => x.CompletionDate >= startDate);
            }
            if (!string.IsNullOrEmpty(completionTo)) {
                var finishedDate = DateTime.Parse(completionTo);
                // This applies the same inclusive end-of-day bound to the completion date.
                finishedDate = finishedDate.AddDays(1);
                finishedDate = finishedDate.AddMilliseconds(-1);
                query = query.Where(x => x.CompletionDate <= finishedDate);
            }

            if (paymentStatus != null) {
                // The item's PaymentStatus is compared as a string, so the number is converted to
                // its text first; for example, 2 becomes "2".
                var paymentS = paymentStatus.ToString();
                query = query.Where(x => x.PaymentStatus == paymentS);
            }

            if (userId != null)
            {
                // return orders where there is an workflow step associated to user ID
                query = query.Where(v => (v.Steps.Where(x => x.UserId == userId).FirstOrDefault()) != null);
            }

            if (workflowNo != null)
            {
                query = query.Where(x => x.WorkFlowNo == workflowNo);
            }

            // Sorting is ascending by transaction date, and ToList executes the query.
            models = query.OrderBy(x => x.TransactionDate).ToList();

            foreach (var model in models) {
                model.PaymentStatusDescription = GetOrderPaymentStatusString(model.PaymentStatus);
                // A null Paid counts as zero. For example, an Amount of 100.456 with Paid 50 gives
                // an Unpaid of 50.46.
                model.Unpaid = Math.Round(model.Amount - (model.Paid.HasValue ? model.Paid.Value : 0), 2);
            }

            return models;
        }
    }
}
