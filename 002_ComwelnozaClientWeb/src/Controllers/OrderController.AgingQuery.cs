/*
 * Builds a deferred query of active, approved orders with a positive amount whose payment status
 * is not 已支付, and places a date into an OrderAgingType bucket. GetOrders projects each order into
 * OrderInfo, then adds optional filters for customer number, customer name, contact and aging
 * bucket, and finally sorts. The query is returned unexecuted, so its filters run against Context
 * only when the caller enumerates it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Common;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {

        private IQueryable<OrderInfo> GetOrders(string customerNo, string contact, string customerName, int? orderAging)
        {
            // PaymentStatus is compared as text, so the enum's integer value is turned into its
            // string form first.
            var paymentStatus = ((int)OrderPaymentStatus.已支付).ToString();

            var queryable = from item in Context.Order
                            where item.IsActive && item.Approved && item.PaymentStatus != paymentStatus && item.Amount > 0
                            select new OrderInfo()
                            {
                                OrderNo = item.OrderNo,
                                CreatedTime = item.CreatedTime,
                                CustomerShortName = item.Customer.CustomerShortName,
                                OrderName = item.OrderName,
                                Contact = item.Contact,
                                Amount = item.Amount,
                                Paid = item.Paid,
                                PaymentStatus = item.PaymentStatus,
                                TransactionDate = item.TransactionDate,
                                CustomerNo = item.CustomerNo,
                                MarketAmount = item.MarketAmount,
                                Discount = item.Discount,
                                OrderStatusNo = item.OrderStatusNo,
                                StatusDescription = item.OrderStatus.StatusName,
                                OrderDetail = item.OrderDetail,
                                IsInvoiced = item.IsInvoiced,
                                CustomrFullName = item.Customer.CustomerFullName
                            };
            if (!string.IsNullOrEmpty(customerNo))
            {
                // int.Parse throws a FormatException on non-numeric input such as "A12"; "0042"
                // becomes 42.
                var intCustomerNo = int.Parse(customerNo);
                queryable = queryable.Where(p => p.CustomerNo == intCustomerNo);
            }
            if (!string.IsNullOrEmpty(customerName))
            {
                // An order is kept if either its short name or its full name contains the text.
                queryable = queryable.Where(p => p.CustomerShortName.Contains(customerName) || p.CustomrFullName.Contains(customerName));
            }
            if (!string.IsNullOrEmpty(contact))
            {
                queryable = queryable.Where(p => p.Contact.Contains(contact));
            }

            if (orderAging != null)
            {
                // When DetermineOderAgingDate leaves beginDate null, no lower bound is applied and
                // only the upper bound filters the orders.
                DateTime? beginDate = null;
                DateTime endDate;
                this.DetermineOderAgingDate((OrderAgingType)orderAging, out beginDate, out endDate);
                if (beginDate != null)
                {
                    queryable = queryable.Where(p => p.TransactionDate >= beginDate);
                }
                // The upper bound is exclusive.
                queryable = queryable.Where(p => p.TransactionDate < endDate);
            }
            // Sorting ascending lists the oldest transactions first.
            queryable = queryable.OrderBy(p => p.TransactionDate);
            return queryable;
        }



        /// <summary>
        /// Thresholds are checked from the oldest down, so the first match wins; for example, a
        /// date four years ago fails the five-year test, passes the three-year test and gives 三至五年.
        /// Each branch reads DateTime.Now again, and future dates fall through to 一个月以内.
        /// </summary>
        public OrderAgingType DetermineOderAgingType(DateTime date)
        {
            OrderAgingType type;
            if (date < DateTime.Now.AddYears(-5))
            {
                type = OrderAgingType.五年以上;
            }
            else if (date < DateTime.Now.AddYears(-3))
            {
                type = OrderAgingType.三至五年;
            }
            else if (date < DateTime.Now.AddYears(-2))
            {
                type = OrderAgingType.两至三年;
            }
            else if (date < DateTime.Now.AddYears(-1))
            {
                type = OrderAgingType.一至两年;
            }
            else if (date < DateTime.Now.AddMonths(-6))
            {
                type = OrderAgingType.六至十二个月;
            }
            else if (date < DateTime.Now.AddMonths(-3))
            {
                type = OrderAgingType.三至六个月;
            }
            else if (date < DateTime.Now.AddMonths(-1))
            {
                type = OrderAgingType.一至三个月;
            }
            else
            {
                type = OrderAgingType.一个月以内;
            }
            return type;
        }

    }
}
