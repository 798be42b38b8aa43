/*
 * Builds a query over active, approved orders, projected into OrderInfo rows, then adds one Where
 * clause for each non-empty argument and sorts by transaction date, oldest first. An empty or null
 * argument leaves its filter off. Several parameters are given new local names, so the parameter a
 * caller fills is not always the field it filters. No database work happens here: the IQueryable
 * runs only when a caller enumerates it.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        #region Private Functions

        /// <summary>
        /// Argument order matters: queryGender carries the payment status, queryParam2 the contact,
        /// queryParam3 the customer name and queryParam4 the creator text, while queryParam1 drives
        /// the invoiced flag.
        /// </summary>
        private IQueryable<OrderInfo> GetOrdersList(string queryProcess, string queryStartDate,
            string queryFinishedDate, string queryCustomerNo, string queryGender, string selectProcess, string queryParam1,
            string queryParam2, string queryParam3, string queryParam4)
        {
            string customerName = queryParam3;
            string paymentStatus = queryGender;
            string contact = queryParam2;
            string userName = queryParam4;

            // Only active and approved orders reach the filters below, and the projection brings
            // in the customer and status names from related records so the later filters and the
            // sort can work on OrderInfo fields alone.
            var query = Context.Order
                .Where(o => o.IsActive && o.Approved)
                .Select(x => new OrderInfo()
                {
                    OrderNo = x.OrderNo
                    ,
                    CreatedTime = x.CreatedTime
                    ,
                    Creator = x.Creator
                    ,
                    CustomerShortName = x.Customer.CustomerShortName
                    ,
                    OrderName = x.OrderName
                ,
                    Contact = x.Contact
                ,
                    Amount = x.Amount
                ,
                    Paid = x.Paid
                ,
                    PaymentStatus = x.PaymentStatus
                ,
                    TransactionDate = x.TransactionDate
                ,
                    CustomerNo = x.CustomerNo
                    ,
                    MarketAmount = x.MarketAmount
                    ,
                    FeeDelivery = x.FeeDelivery
                    ,
                    FeeDesign = x.FeeDesign
                    ,
                    FeeInstallation = x.FeeInstallation
                    ,
                    FeeOther = x.FeeOther
                    ,
                    Discount = x.Discount
                    ,
                    OrderStatusNo = x.OrderStatusNo
                    ,
                    StatusDescription = x.OrderStatus.StatusName
                    ,
                    OrderDetail = x.OrderDetail
                    ,
                    IsInvoiced = x.IsInvoiced
                    ,
                    CustomrFullName = x.Customer.CustomerFullName
                    ,
                    FeeTax = x.FeeTax
                });

            if (!string.IsNullOrEmpty(queryStartDate))
            {
                // DateTime.Parse throws on text it cannot read, so a malformed start date fails
                // the call instead of being skipped.
                DateTime startDate = DateTime.Parse(queryStartDate);

                query = query.Where(o => o.TransactionDate >= startDate);

            }
            if (!string.IsNullOrEmpty(queryFinishedDate))
            {
                DateTime finishedDate = DateTime.Parse(queryFinishedDate);
                // Moves a date-only bound to the end of that day: day D at 00:00 becomes D
                // 23:59:59.999, so orders made at any time on the finish date are kept.
                finishedDate = finishedDate.AddDays(1);
                finishedDate = finishedDate.AddMilliseconds(-1);

                query = query.Where(o => o.TransactionDate <= finishedDate);

            }

            if (!string.IsNullOrEmpty(queryCustomerNo))
            {
                // The customer number must be an integer string, since int.Parse throws on
                // anything else.
                int intCustomerNo = (int.Parse(queryCustomerNo));

                query = query.Where(o => o.CustomerNo == intCustomerNo);

            }

            if (!string.IsNullOrEmpty(customerName))
            {
                // A substring match on either the short or the full customer name is enough to
                // keep the order.
                query = query.Where(o => o.CustomerShortName.Contains(customerName) || o.CustomrFullName.Contains(customerName));


            }

            if (!string.IsNullOrEmpty(paymentStatus))
            {
                // Choosing "已结帐" also returns orders marked "部分结帐", while any other value needs an
                // exact status match.
                if (paymentStatus == "已结帐")
                {
                    query = query.Where(x => x.PaymentStatus == "已结帐" || x.PaymentStatus == "部分结帐");
                }
                else
                {
                    query = query.Where(x => x.PaymentStatus == paymentStatus);
                }
            }

            if (!string.IsNullOrEmpty(queryProcess))
            {
                // Filters by order status number, which is parsed as strictly as the customer
                // number.
                int intOrderStatus = int.Parse(queryProcess);

                query = query.Where(o => o.OrderStatusNo == intOrderStatus);

            }

            if (!string.IsNullOrEmpty(queryParam1))
            {

                // Any non-empty value other than "已结帐" selects orders whose IsInvoiced is false.
                var isInvoice = queryParam1 == "已结帐" ? true : false;
                query = query.Where(o => o.IsInvoiced == isInvoice);

            }

            if (!string.IsNullOrEmpty(contact))
            {
                query = query.Where(o => o.Contact.Contains(contact));


            }

            if (!string.IsNullOrEmpty(userName))
            {
                // queryParam4 holds the same string as userName, so this is a substring match on
                // the creator.
                query = query.Where(o => o.Creator.Contains(queryParam4));


            }


            // Sorts by transaction date in ascending order, and orders with the same date have no
            // set order among themselves.
            query = query.OrderBy<OrderInfo, DateTime>(o => o.TransactionDate);
            return query;
        }
        #endregion
    }
}
