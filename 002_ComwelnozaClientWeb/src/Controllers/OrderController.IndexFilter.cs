/*
 * Builds a deferred query for the order list: active, approved orders projected into OrderInfo
 * rows, then narrowed by each optional filter argument that is present and sorted. Every filter is
 * added after the projection, so it tests OrderInfo members such as DueDay and Details rather than
 * entity columns. Nothing is executed here; the caller gets the composed IQueryable, and the
 * database runs it when it is enumerated. Invalid date or number strings throw from Parse at build
 * time, because no parse failure is caught.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Utilities;
using NPOI.HSSF.UserModel;
using System.Data.Entity.SqlServer;


namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        #region privite method

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private IQueryable<OrderInfo> filterOrder(string sOrderStatus, string sStartDate, string sEndDate, string sCustomerNo,
          string sPaymentStatus, string sEndCompleteDate, string sKey, string sUserName,
          string sWorkFlow, string sContact, string sStartCompleteDate, string sCompleteDate, int? sMaterialId, int? isInv, int? sOverDue)
        {
            // Only orders that are both active and approved are listed; every later filter narrows
            // this set further.
            var res = Context.Order.AsQueryable().Where(m => m.IsActive && m.Approved)
                .Select(m => new OrderInfo
                {
                    OrderNo = m.OrderNo,
                    CreatedTime = m.CreatedTime,
                    CustomerShortName = m.Customer.CustomerShortName,
                    OrderName = m.OrderName,
                    Contact = m.Contact,
                    Amount = m.Amount,
                    Paid = m.Paid,
                    PaymentStatus = m.PaymentStatus,
                    TransactionDate = m.TransactionDate,
                    CustomerNo = m.CustomerNo,
                    Memo = m.Memo,
                    OrderStatusNo = m.OrderStatusNo,
                    StatusDescription = m.OrderStatus.StatusName,
                    Creator = m.Creator,
                    WorkFlowNo = m.WorkFlowNo,
                    Operator = m.OrderFlow.Select(n => n.UserName),
                    AttachmentNumber = m.OrderAttachment.Where(n => !n.IsDeleted).Count(),
                    Details = m.OrderDetail.Select(n => new OrderDetailModel ()
                    {
                        DetailText = string.IsNullOrEmpty(n.TechnicText) ? n.DetailText : (string.IsNullOrEmpty(n.DetailText) ? "<br>" : n.DetailText + "<br></br>") + n.TechnicText,
                        Amount = n.Amount,
                        Number = n.Number,
                        Price = n.Price,
                        Category = n.Category,
                        OrderName = n.OrderName,
                        CategoryName = n.CategoryName,
                        Memo = n.Memo,
                        MaterialId = n.MaterialId
                    }).ToList(),
                    FirstPaymentType = m.Customer.UseBalanceFirst ? "预存折扣" : "",
                    EditModel = m.EditModel,
                    CompletionDate = m.CompletionDate,
                    HasWorkFlow = m.WorkFlowNo != null ? 1 : 0,

                    CustomerFlagColor = m.Customer.CategoryId != null ? m.Customer.CustomerCategory.Color : "",
                    CustomerCategoryName = m.Customer.CategoryId != null ? m.Customer.CustomerCategory.Name : "",
                    IsInvoiced = m.IsInvoiced,
                    ExpectDeliveryDate = m.ExpectDeliveryDate,
                    DueDay = m.CompletionDate != null ? null : SqlFunctions.DateDiff("day", DateTime.Now, m.ExpectDeliveryDate)
                });

            if (!string.IsNullOrEmpty(sStartDate))
            {
                var startDate = DateTime.Parse(sStartDate);
                res = res.Where(m => m.TransactionDate >= startDate);
            }

            // The end date is made inclusive: a date-only value at midnight becomes 23:59:59.999
            // of that same day, so orders dated any time that day match.
            if (!string.IsNullOrEmpty(sEndDate))
            {
                var endDate = DateTime.Parse(sEndDate);
                endDate = endDate.AddDays(1);
                endDate = endDate.AddMilliseconds(-1);
                res = res.Where(m => m.TransactionDate <= endDate);
            }

            if (!string.IsNullOrEmpty(sStartCompleteDate))
            {
                var startDate = DateTime.Parse(sStartCompleteDate);
                res = res.Where(m => m.CompletionDate >= startDate);
            }

            // Same inclusive end-of-day rule as the transaction end date, applied to the
            // completion date.
            if (!string.IsNullOrEmpty(sCompleteDate))
            {
                var endDate = DateTime.Parse(sCompleteDate);
                endDate = endDate.AddDays(1);
                endDate = endDate.AddMilliseconds(-1);
                res = res.Where(m => m.CompletionDate <= endDate);
            }

            if (!string.IsNullOrEmpty(sCustomerNo))
            {
                var intCustomerNo = int.Parse(sCustomerNo);
                res = res.Where(m => m.CustomerNo == intCustomerNo);
            }

            if (!string.IsNullOrEmpty(sPaymentStatus))
            {
                // "Returned" is a grouping value that matches both partly and fully returned
                // orders; any other value must equal the stored status exactly.
                if (sPaymentStatus == "Returned")
                    res = res.Where(m => m.PaymentStatus == "PartsReturned" || m.PaymentStatus == "AllReturned");
                else
                    res = res.Where(m => m.PaymentStatus == sPaymentStatus);
            }

            if (!string.IsNullOrEmpty(sOrderStatus))
            {
                var intOrderStatus = int.Parse(sOrderStatus);
                res = res.Where(m => m.OrderStatusNo == intOrderStatus);
            }

            if (!string.IsNullOrEmpty(sKey))
            {
                // Substring match over order number, name, customer short name, memo, contact, or
                // any detail line's memo; one hit in any of them keeps the order.
                res =
                    res.Where(
                        m =>
                            m.OrderNo.Contains(sKey) || m.OrderName.Contains(sKey) ||
                            m.CustomerShortName.Contains(sKey) || m.Memo.Contains(sKey) || m.Contact.Contains(sKey) || m.Details.FirstOrDefault(n=>n.Memo.Contains(sKey)) != null);
            }

            if (!string.IsNullOrEmpty(sUserName))
            {
                // Keeps orders where any user in the order flow has a name containing the given
                // text.
                res = res.Where(m => m.Operator.FirstOrDefault(n=>n.Contains(sUserName)) != null);
            }

            if (!string.IsNullOrEmpty(sWorkFlow))
            {
                var intWorkFlow = int.Parse(sWorkFlow);
                res = res.Where(m => m.WorkFlowNo == intWorkFlow);
            }

            if (!string.IsNullOrEmpty(sContact))
            {
                res = res.Where(m => m.Contact.Contains(sContact));
            }

            if (sMaterialId.HasValue)
            {
                // Keeps orders with at least one detail line using the given material.
                res = res.Where(m => m.Details.FirstOrDefault(n=>n.MaterialId == sMaterialId) != null);
            }

            if (isInv.HasValue)
            {
                // A value of 1 selects invoiced orders; any other value selects orders that are
                // not invoiced.
                var isInvoice = isInv == 1;
                res = res.Where(m => m.IsInvoiced == isInvoice);
            }

            //0: 全部订单，1：距离交期 大于0天，2：距离交期等于0天，3：距离交期小于0天
            if (sOverDue.HasValue)
            {
                // Values other than 1, 2 and 3 add no filter. Completed orders have a null DueDay,
                // so none of these three comparisons keeps them.
                if (sOverDue.Value == 1)
                {
                    res = res.Where(m => m.DueDay > 0);
                }
                else if (sOverDue.Value == 2)
                {
                    res = res.Where(m => m.DueDay == 0);
                }
                else if (sOverDue.Value == 3)
                {
                    res = res.Where(m => m.DueDay < 0);
                }
            }

            // Orders without a workflow (HasWorkFlow 0) come first, then newest transaction date,
            // with order number descending breaking ties.
            return res.OrderBy(m => m.HasWorkFlow).ThenByDescending(m => m.TransactionDate).ThenByDescending(m => m.OrderNo);
        }
        #endregion
    }
}
