/*
 * Builds the user performance report: it fills in a default completion-date range, filters
 * order-user assignments by optional completion and transaction date windows, and computes each
 * row's amount and profit. It then groups the rows by workflow, step and user. Each user line gets
 * its order count, summed amount and profit, and its share of the step totals. The filled model is
 * passed back to the view. Workflow and step names come from full tables loaded before the query
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Database;
using System.Data.Entity;
using System.Management;
using Com._welnoza.ClientWeb.Model;
using System.Linq.Expressions;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class ChartController : BaseController
    {
        [Authorization]
        [Permission(PermissionNo = "P0605")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ActionResult UserPerformance(UserPerformanceReport model)
        {
            #region 条件
            // With no completion or transaction begin date, the completion start defaults to the
            // current year and month, with the month zero-padded, so month 3 becomes "03".
            if (string.IsNullOrEmpty(model.CBeginDate) && string.IsNullOrEmpty(model.TBeginDate))
            {
                model.CBeginDate = string.Format("{0}-{1}", DateTime.Now.Year, DateTime.Now.Month.ToString().PadLeft(2, '0'));
            }
            if (string.IsNullOrEmpty(model.CEndDate) && string.IsNullOrEmpty(model.TEndDate) && !string.IsNullOrEmpty(model.CBeginDate))
            {
                // Parsing a year-month string gives the first day of that month, so adding one
                // month and subtracting a day yields the month's last day. For a 30-day month this
                // gives day 30.
                model.CEndDate = DateTime.Parse(model.CBeginDate).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
            }
            #endregion

            List<WorkFlow> allWorkFlow = Context.WorkFlow.ToList();
            List<WorkFlowStep> allWorkFlowStep = Context.WorkFlowStep.ToList();

            var dtCb = default(DateTime?);
            var dtCe = default(DateTime?);
            var dtTb = default(DateTime?);
            var dtTe = default(DateTime?);
            #region date
            if (!string.IsNullOrEmpty(model.CBeginDate))
            {
                dtCb = DateTime.Parse(model.CBeginDate);
            }

            if (!string.IsNullOrEmpty(model.CEndDate))
            {
                // End dates are inclusive whole days. One day is added here and later compared
                // with "<", so every time on the chosen end day still matches.
                dtCe =  DateTime.Parse(model.CEndDate).AddDays(1);
            }

            if (!string.IsNullOrEmpty(model.TBeginDate))
            {
                dtTb = DateTime.Parse(model.TBeginDate);
            }

            if (!string.IsNullOrEmpty(model.TEndDate))
            {
                dtTe = DateTime.Parse(model.TEndDate).AddDays(1);
            }


            #endregion

            // The query stays composable, so each optional filter below is added to the same
            // database query. Nothing runs until the grouping is enumerated.
            var query = Context.OrderUser
                .Where(o => o.Order.IsActive && o.WorkFlowStep.IsEndPoint == false);
            if (!model.CalCooperator)
            {
                // Unless cooperators are requested, only the main assignee's row per order is
                // counted.
                query = query.Where(o => o.IsMain);
            }

            if (dtCb.HasValue)
            {
                query = query.Where(o => o.Order.CompletionDate >= dtCb.Value);
            }
            if (dtCe.HasValue)
            {
                query = query.Where(o => o.Order.CompletionDate < dtCe.Value);
            }
            if (dtTb.HasValue)
            {
                query = query.Where(o => o.Order.TransactionDate >= dtTb.Value);
            }
            if (dtTe.HasValue)
            {
                query = query.Where(o => o.Order.TransactionDate < dtTe.Value);
            }
            // Profit is 0 when the order has no cost rows or its first cost row has no total fee.
            // Otherwise it is the amount minus the sum of all cost total fees.
            var items = query.Select(o => new UserPerformanceQueryItem()
                {
                    Amount = o.Order.Amount,
                    UserId = o.UserId,
                    UserName = o.UserName,
                    WorkFlowNo = o.WorkFlowStep.WorkFlowNo,
                    WorkFlowStepNo = o.WorkFlowStepNo,
                    Profit = o.Order.OrderCost.Count == 0 ? 0 : (
                    o.Order.OrderCost.FirstOrDefault().TotalFee.HasValue ?
                    o.Order.Amount - o.Order.OrderCost.Sum(c => c.TotalFee).Value : 0)
                });

            // Enumerating these groups executes the database query. Nested grouping then splits
            // each workflow by step and each step by user.
            var group = items.GroupBy(o => o.WorkFlowNo);
            foreach (var g in group)
            {
                var workFlow = new UserPerformanceReportGroup();
                // First throws if a workflow number from the orders has no matching loaded
                // workflow. The step lookup below behaves the same way.
                workFlow.WorkFlowName = allWorkFlow.First(o => o.WorkFlowNo == g.Key).WorkFlowName;
                var subGroup = g.GroupBy(o => o.WorkFlowStepNo);
                foreach(var sg in subGroup)
                {

                    var workFlowStep = new UserPerformanceReportSubGroup();
                    workFlowStep.StepName = allWorkFlowStep.First(o=>o.WorkFlowStepNo == sg.Key).WorkFlowStepName;
                    var userGroup = sg.GroupBy(o => o.UserId);
                    foreach (var user in userGroup)
                    {

                        var reportItem = new UserPerformanceReportItem()
                        {
                            Amount = user.Sum(o => o.Amount),
                            UserName = user.FirstOrDefault().UserName,
                            Number = user.Count(),
                            Profit = user.Sum(o => o.Profit),
                        };
                        workFlowStep.Items.Add(reportItem);
                    }
                    var totalAmount = workFlowStep.Items.Sum(o => o.Amount);
                    var totalProfit = workFlowStep.Items.Sum(o => o.Profit);
                    var totalNumber = workFlowStep.Items.Sum(o => o.Number);
                    // Items are sorted by amount, largest first, before the shares are filled in.
                    workFlowStep.Items = workFlowStep.Items.OrderByDescending(o => o.Amount).ToList();
                    foreach (var item in workFlowStep.Items)
                    {
                        // Shares are fractions rounded to four places, so 3 of 8 orders gives
                        // 0.375. The total count cannot be zero, because each user group holds at
                        // least one row. Amount and profit shares stay at their defaults when the
                        // step total is zero, which avoids division by zero.
                        item.NumberPercent = Math.Round(((decimal)item.Number * 1.0M) / totalNumber, 4);
                        if (totalAmount != 0)
                        {
                            item.AmountPercent = Math.Round(item.Amount / totalAmount, 4);
                        }
                        if (totalProfit != 0)
                        {
                            item.ProfitPercent = Math.Round(item.Profit / totalProfit, 4);
                        }
                        
                    }
                    workFlow.SubGroups.Add(workFlowStep);
                }
                model.Groups.Add(workFlow);

            }



            return View(model);
        }
    }
}
