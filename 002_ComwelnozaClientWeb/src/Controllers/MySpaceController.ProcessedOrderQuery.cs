/*
 * Lists up to 50 orders, newest first, that the logged-in user has a role on but is not assigned
 * to at the order's current workflow step. A single database query filters the orders, projects
 * them to OrderInfo and sorts them. The optional status, customer and workflow filters are added
 * to that same query before it runs. Payment status text is filled in afterwards, in memory.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity.SqlServer;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class MySpaceController : BaseController
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<OrderInfo> GetOrderByUserId(int? sStatus, int? sCustomerNo, int? sWorkFlow)
        {
            int userId = GetLoginUser().UserId;
            // Kept orders are active, approved and not completed, have a flow entry for their
            // current step, and list the user on a step other than the current one. CompletionDate
            // is always null here, so DueDay is always the SQL day-boundary count from now to
            // ExpectDeliveryDate: 3 for a date three days ahead, negative once that date has
            // passed. Detail text joins DetailText and TechnicText with three spaces, or uses
            // whichever one is non-empty.
            IQueryable<OrderInfo> result = Context.Order.Where(a => a.IsActive == true &&
                    a.Approved == true &&
                    a.CompletionDate == null &&
                    a.OrderFlow.FirstOrDefault(b => b.WorkFlowStepNo == a.WorkFlowStepNo) != null &&
                    a.OrderUser.FirstOrDefault(b => b.UserId == userId) != null &&
                    a.OrderUser.FirstOrDefault(b => b.UserId == userId && b.WorkFlowStepNo == a.WorkFlowStepNo) == null).Select(a => new OrderInfo
                    {
                        OrderNo = a.OrderNo,
                        CreatedTime = a.CreatedTime,
                        CustomerShortName = a.Customer.CustomerShortName,
                        OrderName = a.OrderName,
                        Contact = a.Contact,
                        PaymentStatus = a.PaymentStatus,
                        TransactionDate = a.TransactionDate,
                        CustomerNo = a.CustomerNo,
                        OrderStatusNo = a.OrderStatusNo,
                        StatusDescription = a.OrderStatus.StatusName,
                        WorkFlowNo = a.WorkFlowNo,
                        WorkFlowName = a.WorkFlow.WorkFlowName,
                        AttachmentNumber = a.OrderAttachment.Where(b => b.IsDeleted != true).Count(),
                        DueDay = a.CompletionDate != null ? null : SqlFunctions.DateDiff("day", DateTime.Now, a.ExpectDeliveryDate),
                        Details = a.OrderDetail.Select(p => new OrderDetailModel()
                        {
                            DetailText = string.IsNullOrEmpty(p.TechnicText) ? p.DetailText : string.IsNullOrEmpty(p.DetailText) ? p.TechnicText : p.DetailText + "   " + p.TechnicText,
                            Amount = p.Amount,
                            Number = p.Number,
                            Price = p.Price,
                            Category = p.Category,
                            OrderName = p.OrderName,
                            CategoryName = p.CategoryName,
                            Memo = p.Memo
                        }).ToList()
                    }).OrderByDescending(a => a.CreatedTime);

            // Each non-null argument narrows the query, and a null argument leaves that field
            // unfiltered.
            if (sStatus != null)
                result = result.Where(a => a.OrderStatusNo == sStatus);
            if (sCustomerNo != null)
                result = result.Where(a => a.CustomerNo == sCustomerNo);
            if (sWorkFlow != null)
                result = result.Where(a => a.WorkFlowNo == sWorkFlow);

            // The query runs here, capped at 50 rows taken in the created-time order.
            var list = result.Take(50).ToList();
            foreach (var item in list)
            {
                // This runs after ToList because GetOrderPaymentStatusString is a C# method that
                // the database query cannot translate.
                item.PaymentStatusDescription = GetOrderPaymentStatusString(item.PaymentStatus);
            }
            return list;
        }
    }
}
