/*
 * Three query helpers build order and quotation lists from the shared Context. GetQuotations and
 * GetOrders return unexecuted queries, so the database is read only when a caller enumerates them
 * and callers can add more filters first. GetOrderDetails runs its query at once and returns a
 * list. Each optional string filter is skipped when null or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using NPOI.SS.UserModel;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// Every non-empty argument adds one more condition, and all of them must hold. Date text
        /// goes through DateTime.Parse, which throws a FormatException if the text cannot be
        /// parsed.
        /// </summary>
        private IQueryable<Quotation> GetQuotations(string sCustomerName, string sStartDate, string sEndDate, string sKey)
        {
            var varQuotations = Context.Quotation.AsQueryable();

            if (!string.IsNullOrEmpty(sStartDate))
            {
                DateTime dtmStartDate = DateTime.Parse(sStartDate);
                varQuotations = varQuotations.Where(m => m.QuotationDate >= dtmStartDate);
            }
            if (!string.IsNullOrEmpty(sEndDate))
            {
                DateTime dtmEndDate = DateTime.Parse(sEndDate);
                // Moving the end date to midnight of the next day and then back one millisecond
                // gives 23:59:59.999 on the given day. This keeps quotations from any time on that
                // day, not just from midnight.
                dtmEndDate = dtmEndDate.AddDays(1);
                dtmEndDate = dtmEndDate.AddMilliseconds(-1);
                varQuotations = varQuotations.Where(m => m.QuotationDate <= dtmEndDate);
            }
            if (!string.IsNullOrEmpty(sCustomerName))
                varQuotations = varQuotations.Where(m => m.CustomerName.Contains(sCustomerName));

            // The keyword matches if it appears in the name, the customer or the memo. A
            // customer-name filter, when also given, still applies.
            if (!string.IsNullOrEmpty(sKey))
                varQuotations = varQuotations.Where(m => m.QuotationName.Contains(sKey) || m.CustomerName.Contains(sKey) || m.Memo.Contains(sKey));

            varQuotations = varQuotations.OrderByDescending(m => m.QuotationDate);

            return varQuotations;
        }

        private IQueryable<OrderInfo> GetOrders()
        {
            // This keeps orders whose IsActive flag is false, the opposite of the condition in
            // GetOrderDetails. Each row is flattened into an OrderInfo using the related customer
            // and status, and sorted by OrderNo, highest first.
            IQueryable<OrderInfo> omsOrders = Context.Order.Where(m => !m.IsActive)
                .Select(d => new OrderInfo()
                {
                    OrderNo = d.OrderNo,
                    CreatedTime = d.CreatedTime,
                    CustomerShortName = d.Customer.CustomerShortName,
                    OrderName = d.OrderName,
                    Contact = d.Contact,
                    Amount = d.Amount,
                    Paid = d.Paid,
                    PaymentStatus = d.PaymentStatus,
                    TransactionDate = d.TransactionDate,
                    CustomerNo = d.CustomerNo,
                    OrderStatusNo = d.OrderStatusNo,
                    StatusDescription = d.OrderStatus.StatusName,
                })
                .OrderByDescending(m => m.OrderNo);

            return omsOrders;
        }

        private List<OrderDetailInfo> GetOrderDetails(string sCustomerNo, string sCategory)
        {
            IQueryable<OrderDetailInfo> omsOConfimedOrderDetails = Context.OrderDetail.Where(m => m.Order.IsActive && m.Order.Approved)
                            .Select(d => new OrderDetailInfo()
                            {
                                OrderNo = d.OrderNo,
                                CustomerShortName = d.Order.Customer.CustomerShortName,
                                OrderName = d.OrderName,
                                Amount = d.Amount,
                                TransactionDate = d.Order.TransactionDate,
                                CustomerNo = d.Order.CustomerNo,
                                Price = d.Price,
                                DetailText = d.DetailText,
                                Detail = d.Detail,
                                Category = d.Category,
                                CategoryName = d.CategoryName,
                                Number = d.Number,
                            });

            if (!string.IsNullOrEmpty(sCustomerNo))
            {
                // int.Parse throws if the customer number text is not a whole number.
                int intCustomerNo = int.Parse(sCustomerNo);
                omsOConfimedOrderDetails = omsOConfimedOrderDetails.Where(m => m.CustomerNo == intCustomerNo);
            }
            if (!string.IsNullOrEmpty(sCategory))
            {
                omsOConfimedOrderDetails = omsOConfimedOrderDetails.Where(m => m.Category == sCategory);
            }
            // The list is sorted by transaction date, newest first, and holds at most 20 rows.
            // ToList runs the query here.
            List<OrderDetailInfo> OrderDetails = omsOConfimedOrderDetails.OrderByDescending(m => m.TransactionDate).Take(20).ToList();
            return OrderDetails;
        }
    }
}
