/*
 * Builds the dashboard model for the logged-in user's workspace home page. It first gathers capped
 * counts of pending, awaiting-reply, due-today and overdue orders, plus transaction totals and
 * outstanding payable and receivable balances. It then groups unfinished order flows by workflow
 * and step into per-step task counts, adds zero-count entries for steps with no open orders, and
 * sorts each workflow's steps by SN. When no open flows exist, it shows the first active workflow
 * with every step at zero, and the finished IndexMode is rendered by the view.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class MySpaceController : BaseController
    {
        // GET: /MySpace/
        #region 我的工作台首页加载
        [Permission(PermissionNo = "P0000")]
        public ActionResult Index()
        {
            // Loads every order status into memory; First throws InvalidOperationException when no
            // status has StatusNo 10.
            int unprocessStatus = Context.OrderStatus.ToList().First(aa => aa.StatusNo == 10).StatusNo;
            int userId = GetLoginUser().UserId;
            DateTime today = DateTime.Now.Date;
            DateTime yesteday = DateTime.Now.Date.AddDays(-1);
            // Both strings are "3"; orders and factory orders whose PaymentStatus equals it are
            // left out of the outstanding balance sums below.
            string paymentStatus1 = 3.ToString();
            string paymentStatus2 = 3.ToString();
            // A pending order is active, incomplete and has an OrderUser row for this user at the
            // order's current step. Each Take(999) caps a count at 999. DateDiff in days equal to
            // 0 means the expected delivery falls on today's date, and below 0 means it has
            // passed. The amount sums use nullable types so an empty set yields null instead of
            // throwing; balances then fall back to 0.
            IndexMode _indexMode = new IndexMode()
            {
                UnProccessCount = Context.Order.Where(aa => aa.IsActive && aa.CompletionDate == null && aa.OrderUser.FirstOrDefault(a => a.WorkFlowStepNo == aa.WorkFlowStepNo && a.UserId == userId) != null).Take(999).Count(),//待处理数量
                UnCompletedFactoryCount = Context.FactoryOrder.Where(aa => aa.IsDeleted == false && aa.OrderStatus == 0).Take(999).Count(),//待回复数量
                OrderDueCount = Context.Order.Where(aa => aa.IsActive && aa.CompletionDate == null && aa.ExpectDeliveryDate != null && System.Data.Entity.SqlServer.SqlFunctions.DateDiff("day", DateTime.Now, aa.ExpectDeliveryDate) == 0).Take(999).Count(),//进度预警数量
                OrderExpiredcount = Context.Order.Where(aa => aa.IsActive && aa.CompletionDate == null && aa.ExpectDeliveryDate != null && System.Data.Entity.SqlServer.SqlFunctions.DateDiff("day", DateTime.Now, aa.ExpectDeliveryDate) < 0).Take(999).Count(),//进度已过期数量
                TodayAmount = Context.Order.Where(aa => aa.IsActive && aa.TransactionDate == today).Sum(aa => (decimal?)aa.Amount),
                YesterdayAmount = Context.Order.Where(aa => aa.IsActive && aa.TransactionDate == yesteday).Sum(aa => (decimal?)aa.Amount),
                PayableAmount = Context.FactoryOrder.Where(aa => aa.PaymentStatus != paymentStatus1 && aa.IsDeleted == false).Sum(aa => (double?)(aa.Amount - (aa.Paid.HasValue ? aa.Paid.Value : 0))) ?? 0,
                ReceivableAmount = Context.Order.Where(aa => aa.IsActive && aa.PaymentStatus != paymentStatus2).Sum(aa => (double?)(aa.Amount - (aa.Paid.HasValue ? aa.Paid.Value : 0))) ?? 0,
            };
            // Math.Round defaults to banker's rounding, so 1234.5678 becomes 1234.57 and 0.125
            // becomes 0.12.
            _indexMode.PayableAmount = Math.Round(_indexMode.PayableAmount, 2);
            _indexMode.ReceivableAmount = Math.Round(_indexMode.ReceivableAmount, 2);
            var workFlows = Context.WorkFlow.Where(aa => aa.IsActive).ToList();
            // Including OrderStatus lets the loops read Icon and StatusNo from the in-memory steps
            // without further queries.
            var workFlowSteps = Context.WorkFlowStep.Include("OrderStatus").ToList();
            
            // Deferred query over at most 999 unfinished flows of active orders and workflows. It
            // runs in the database when the grouping below is enumerated.
            var currentOrderFlows = Context.OrderFlow.Where(aa => aa.WorkFlow.IsActive && aa.Order.IsActive && aa.IsFinished == false).Take(999)
                .Select(aa => new { aa.WorkFlowNo, aa.WorkFlowStepNo, aa.OrderNo });

            var groupsByWorkFlow = currentOrderFlows.GroupBy(aa => aa.WorkFlowNo);
            
            foreach (var g in groupsByWorkFlow)
            {
                MySpaceWorkFlowTask _workFlow = new MySpaceWorkFlowTask();
                // The flows query already requires an active workflow, so the matching entry is
                // present in the active list.
                _workFlow.WorkFlowName = workFlows.First(aa => aa.WorkFlowNo == g.Key).WorkFlowName;
                _workFlow.WorkFlowNo = workFlows.First(aa => aa.WorkFlowNo == g.Key).WorkFlowNo;

                var groupByWorkFlowSteps = g.GroupBy(aa => aa.WorkFlowStepNo);
                foreach (var wfs in groupByWorkFlowSteps)
                {
                    MySpaceWorkFlowTaskDetail _task = new MySpaceWorkFlowTaskDetail();
                    // The step is looked up among all loaded steps, not only those of the current
                    // workflow.
                    var wfStep = workFlowSteps.First(aa => aa.WorkFlowStepNo == wfs.Key);//当前步骤
                    _task.TaskName = wfStep.WorkFlowStepName;//步骤名
                    _task.WorkFlowStepNo = wfStep.WorkFlowStepNo;
                    _task.TaskSn = wfStep.SN;//SN
                    //如果不是最后一步
                    if (wfStep.IsEndPoint == false)
                        _task.TaskNumber = wfs.GroupBy(aa => aa.OrderNo).Count();//数量

                    _task.TaskIcon = workFlowSteps.First(aa => aa.WorkFlowStepNo == wfs.Key).OrderStatus.Icon;//图标
                    _task.StatusNo = wfStep.OrderStatus.StatusNo;
                    _workFlow.Tasks.Add(_task);
                }

                //还有一些没有任何在处理订单的工作步骤
                List<WorkFlowStep> alreadySteps = workFlowSteps.Where(aa => aa.WorkFlowNo == g.Key).ToList();
                foreach (WorkFlowStep s in alreadySteps)
                {
                    // Skips steps that the grouping above already added.
                    if (_workFlow.Tasks.FirstOrDefault(bb => bb.WorkFlowStepNo == s.WorkFlowStepNo) == null)
                    {
                        _workFlow.Tasks.Add(new MySpaceWorkFlowTaskDetail()
                        {
                            TaskIcon = s.OrderStatus.Icon,
                            StatusNo = s.StatusNo,
                            TaskName = s.WorkFlowStepName,//步骤名
                            TaskNumber = 0,
                            TaskSn = s.SN//SN
                        });
                    }
                }

                // Sorting by SN puts the steps in workflow order, whatever order the groups
                // arrived in.
                _workFlow.Tasks = _workFlow.Tasks.OrderBy(aa => aa.TaskSn).ToList();
                _indexMode.WorkFlows.Add(_workFlow);
            }

            // No unfinished flows were found, so the first active workflow is shown with zero
            // counts. If there is no active workflow at all, WorkFlows stays empty.
            if (_indexMode.WorkFlows.Count == 0)
            {
                MySpaceWorkFlowTask _workFlow = new MySpaceWorkFlowTask();
                var defaultWorkFlow = workFlows.FirstOrDefault();
                if (defaultWorkFlow != null)
                {
                    _workFlow.WorkFlowName = defaultWorkFlow.WorkFlowName;
                    _workFlow.WorkFlowNo = defaultWorkFlow.WorkFlowNo;

                    List<WorkFlowStep> alreadySteps = workFlowSteps.Where(aa => aa.WorkFlowNo == defaultWorkFlow.WorkFlowNo).ToList();
                    foreach (WorkFlowStep s in alreadySteps)
                    {
                        if (_workFlow.Tasks.FirstOrDefault(bb => bb.WorkFlowStepNo == s.WorkFlowStepNo) == null)
                        {
                            _workFlow.Tasks.Add(new MySpaceWorkFlowTaskDetail()
                            {
                                TaskIcon = s.OrderStatus.Icon,
                                StatusNo = s.StatusNo,
                                TaskName = s.WorkFlowStepName,//步骤名
                                TaskNumber = 0,
                                TaskSn = s.SN//SN
                            });
                        }
                    }

                    // Same SN ordering as for workflows that have open orders.
                    _workFlow.Tasks = _workFlow.Tasks.OrderBy(aa => aa.TaskSn).ToList();
                    _indexMode.WorkFlows.Add(_workFlow);
                }
            }
            // The view receives the totals together with the workflow and step list.
            return View(_indexMode);
        }
        #endregion
    }
}
