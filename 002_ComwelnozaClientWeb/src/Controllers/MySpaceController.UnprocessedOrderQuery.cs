/*
 * Builds the logged-in user's work list: active, approved, uncompleted orders whose current
 * workflow step has a flow record and an OrderUser entry for this user. Each order becomes an
 * OrderInfo row with customer, status, workflow, attachment count, days to delivery, detail lines
 * and the step's operator and cooperators. Optional status, customer and workflow filters narrow
 * the query, which sorts newest first and keeps at most 50 rows. The loaded rows then get their
 * payment status text, cooperator names and main-operator flag in memory.
 */
#pragma warning disable 1591

namespace Com._welnoza.ClientWeb.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using Database;
    using Microsoft.CSharp.RuntimeBinder;
    using Utilities;
    using Models;
    using Model;
    using System.Linq.Expressions;
    using System.Data.Entity.SqlServer;

    public partial class MySpaceController : BaseController
    {
        /// <summary>
        /// 获取我的工作中的工作列表 
        /// </summary>
        /// <param name="status">订单状态</param>
        /// <param name="customerNo">客户编号</param>
        /// <param name="workFlowNo">工作流编号</param>
        /// <returns></returns>
        private List<OrderInfo> SearchMyWorkList(int? status, int? customerNo, int? workFlowNo)
        {
            //数据修正
            var sStatus = status;
            var sCustomerNo = customerNo;
            var sWorkFlow = workFlowNo;
            // The user id is read once and used both inside the SQL query and in the in-memory
            // main-operator check below.
            int? userId = GetLoginUser().UserId;

            // 创建查询对象
            var query = from order in Context.Order
                where order.IsActive && order.Approved &&
                      order.CompletionDate == null &&
                      order.OrderFlow.FirstOrDefault(t => t.WorkFlowStepNo == order.WorkFlowStepNo) != null &&
                      order.OrderUser.FirstOrDefault(t => t.UserId == userId && t.WorkFlowStepNo == order.WorkFlowStepNo) != null
                select new OrderInfo
                {
                    // DueDay comes from SQL Server's DateDiff, which counts day boundaries from
                    // now to ExpectDeliveryDate, so delivery due tomorrow gives 1 and yesterday
                    // gives -1. A detail's TechnicText is appended after its DetailText and a
                    // marker line, or after the marker alone when DetailText is empty.
                    // CurrentStepUser is taken from the step's flow record with the highest
                    // OrderFlowNo.
                    OrderNo = order.OrderNo,
                    CreatedTime = order.CreatedTime,
                    CustomerShortName = order.Customer.CustomerShortName,
                    OrderName = order.OrderName,
                    Contact = order.Contact,
                    PaymentStatus = order.PaymentStatus,
                    TransactionDate = order.TransactionDate,
                    CustomerNo = order.CustomerNo,
                    OrderStatusNo = order.OrderStatusNo,
                    StatusDescription = order.OrderStatus.StatusName,
                    WorkFlowNo = order.WorkFlowNo,
                    WorkFlowName = order.WorkFlow.WorkFlowName,
                    AttachmentNumber = order.OrderAttachment.Where(t => t.IsDeleted == false).Count(),
                    DueDay =   order.CompletionDate != null ? null : (int?)
                                SqlFunctions.DateDiff("day", DateTime.Now, order.ExpectDeliveryDate),
                    Details = order.OrderDetail.Select(f => new OrderDetailModel
                    {
                        DetailText = string.IsNullOrEmpty(f.TechnicText) ? f.DetailText
                            : (string.IsNullOrEmpty(f.DetailText) ? "[子订单-技术++交期+备注]\r\n"
                            : f.DetailText + "[子订单-技术++交期+备注]\r\n") + f.TechnicText,
                        Amount = f.Amount,
                        Number = f.Number,
                        Price = f.Price,
                        Category = f.Category,
                        OrderName = f.OrderName,
                        CategoryName = f.CategoryName,
                        Memo = f.Memo
                    }).ToList(),
                    CurrentStepUser = order.OrderFlow.OrderByDescending(t => t.OrderFlowNo)
                        .FirstOrDefault(o => o.WorkFlowStepNo == order.WorkFlowStepNo).User,
                    CurrentStepCooperators = order.OrderUser.Where(t => t.OrderNo == order.OrderNo
                        && t.WorkFlowStepNo == order.WorkFlowStepNo && t.IsCooperator == true)
                        .Select(u => u.User).ToList(),
                };

            // 添加查询参数
            query = query.OrderByDescending(t => t.CreatedTime);
            // Each filter is composed into the same query before Take runs, so the 50-row limit
            // applies to filtered rows.
            if (sStatus != null)
            {
                // A null parameter means no filter on that field.
                query = query.Where(t => t.OrderStatusNo == sStatus);
            }
            if (sCustomerNo != null)
            {
                query = query.Where(t => t.CustomerNo == sCustomerNo);
            }
            if (sWorkFlow != null)
            {
                query = query.Where(t => t.WorkFlowNo == sWorkFlow);
            }

            //执行查询并返回结果集
            var result = query.Take(50).ToList();

            //结果集赋值
            foreach (var orderInfo in result)
            {
                // These assignments run after ToList, on rows already loaded from the database.
                orderInfo.PaymentStatusDescription = GetOrderPaymentStatusString(orderInfo.PaymentStatus);

                // Cooperators named A and B give "(A,B)", and no cooperators give an empty string.
                orderInfo.CurrentStepCooperatorsName = orderInfo.CurrentStepCooperators.Count == 0? "": "(" + string.Join(",",
                           orderInfo.CurrentStepCooperators.Select(u => u.UserName)) + ")";

                // False means the user is assigned to the step through OrderUser but is not on its
                // latest flow record.
                orderInfo.IsMainOperator = orderInfo.CurrentStepUser.UserId == userId;
            }

            // The list holds at most 50 orders and is empty when none match.
            return result;
        }
    }
}

#pragma warning restore 1591
