/*
 * Builds the finance order query. Active, approved orders are projected into OrderInfo rows. Each
 * non-empty filter argument then adds a Where, so every given filter must hold at once. The result
 * is an unexecuted IQueryable sorted newest transaction first, which the caller can enumerate,
 * page or export. Malformed date or number strings make the Parse calls throw before any query
 * runs.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using NPOI.SS.UserModel;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class FinanceController : BaseController
    {
        #region 获取账务订单
        /// <summary>
        /// 获取财务单
        /// </summary>
        private IQueryable<OrderInfo> GetFinanceOrder(string status, string isCtOk, string statrtDate, string endDate, string cls, string paymentStatus, string type, string winStartDate, string winEndDate, string key)
        {
            // Operator gathers the user names from every flow step of the order, so one row
            // carries all of them.
            var res = Context.Order.Where(x => x.IsActive && x.Approved).Select(x => new OrderInfo
            {
                OrderNo = x.OrderNo,
                CreatedTime = x.CreatedTime,
                CustomerShortName = x.Customer.CustomerShortName,
                OrderName = x.OrderName,
                Contact = x.Contact,
                Amount = x.Amount,
                Paid = x.Paid,
                PaymentStatus = x.PaymentStatus,
                TransactionDate = x.TransactionDate,
                CustomerNo = x.CustomerNo,
                Memo = x.Memo,
                OrderStatusNo = x.OrderStatusNo,
                StatusDescription = x.OrderStatus.StatusName,
                Creator = x.Creator,
                WorkFlowNo = x.WorkFlowNo,
                Operator = x.OrderFlow.Select(f => f.UserName),
                CompletionDate = x.CompletionDate,
                CtStatus = x.CtStatus,
            });
            if (!string.IsNullOrEmpty(statrtDate))
            {
                //计算日期
                DateTime startDate = DateTime.Parse(statrtDate);
                // A date-only start value parses to midnight, so the whole start day is included.
                res = res.Where(x => x.TransactionDate >= startDate);
            }
            if (!string.IsNullOrEmpty(endDate))
            {
                //计算日期
                DateTime _endDate = DateTime.Parse(endDate);
                // Stretches the inclusive end to the last millisecond of that day. An end date D
                // parses to D at 00:00, adding one day gives the next midnight, and subtracting 1
                // ms gives D at 23:59:59.999.
                _endDate = _endDate.AddDays(1);
                _endDate = _endDate.AddMilliseconds(-1);
                res = res.Where(x => x.TransactionDate <= _endDate);
            }
            if (!string.IsNullOrEmpty(winStartDate))
            {
                DateTime startDate = DateTime.Parse(winStartDate);
                res = res.Where(x => x.CompletionDate >= startDate);
            }
            if (!string.IsNullOrEmpty(winEndDate))
            {
                DateTime endDate2 = DateTime.Parse(winEndDate);
                // Applies the same end-of-day widening as for the transaction date, here to the
                // completion date.
                endDate2 = endDate2.AddDays(1);
                endDate2 = endDate2.AddMilliseconds(-1);
                res = res.Where(x => x.CompletionDate <= endDate2);
            }
            if (!string.IsNullOrEmpty(cls))
            {
                int customerNo = int.Parse(cls);
                res = res.Where(x => x.CustomerNo == customerNo);
            }
            if (!string.IsNullOrEmpty(paymentStatus))
            {
                res = res.Where(x => x.PaymentStatus == paymentStatus);
            }
            if (!string.IsNullOrEmpty(status))
            {
                int orderStatus = int.Parse(status);
                res = res.Where(x => x.OrderStatusNo == orderStatus);
            }
            if (!string.IsNullOrEmpty(type))
            {
                int intType = int.Parse(type);
                res = res.Where(x => x.WorkFlowNo == intType);
            }
            if (!string.IsNullOrEmpty(isCtOk))
            {
                // Only the exact string "1" means OK. Any other non-empty value takes the not-OK
                // branch.
                var isOk = isCtOk == "1" ? true : false;
                if (isOk)
                {
                    res = res.Where(x => x.CtStatus == isOk);
                }
                else
                {
                    // Orders whose CtStatus was never set count as not OK, together with those set
                    // to false.
                    res = res.Where(x => !x.CtStatus.HasValue || x.CtStatus == isOk);
                }
            }
            if (!string.IsNullOrEmpty(key))
            {
                // The key matches as a substring in any one of these five text fields.
                res = res.Where(x => x.OrderNo.Contains(key) || x.OrderName.Contains(key) || x.CustomerShortName.Contains(key) || x.Memo.Contains(key) || x.Contact.Contains(key));
            }
            // OrderNo breaks ties between orders with the same transaction date, so the order of
            // rows is deterministic.
            var query = res.OrderByDescending(x => x.TransactionDate).ThenByDescending(x => x.OrderNo);
            return query;
        }
        #endregion
    }
}
