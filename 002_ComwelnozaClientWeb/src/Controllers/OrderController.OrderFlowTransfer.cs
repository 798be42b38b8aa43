/*
 * Moves orders through workflow steps and manages who works on an order's current step.
 * OrderFlowToNext takes a comma-separated list of order numbers and finds each order's unfinished
 * OrderFlow row. For CompleteStatus it closes that row and opens one for the target step;
 * otherwise it hands the current row to another user. Changes are logged to OrderLog, staged on
 * the shared Context and saved once after the loop, only if no order failed, after which
 * CompleteStatus cooperators go to AddOrderCooperator. ChangeCurrentStepCooperators syncs the
 * OrderUser rows of an order's current step with a submitted cooperator list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using MvcPager;
using System.Runtime.CompilerServices;
using Com._welnoza.ClientWeb.Utilities;
using System.Web.Script.Serialization;
using Com._welnoza.ClientWeb.Common;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        #region BusinessPage

        /// <summary>
        /// 订单单个或批量流转到下个环节
        /// </summary>
        /// <param name="OrderNo"></param>
        /// <param name="WorkFlowStepNo"></param>
        /// <param name="UserId"></param>
        /// <param name="NextType"></param>
        /// <param name="cooperators"></param>
        /// <param name="checkMain"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0000")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult OrderFlowToNext(string OrderNo, int? WorkFlowStepNo, int? UserId, string NextType,string cooperators, bool? checkMain)
        {
            //判断类型NextType
            JsonResult reJO = new JsonResult();
            // Empty entries are dropped, so "A01,,A02," yields two order numbers, A01 and A02.
            List<string> nos = OrderNo.Split(',').Where(i => !string.IsNullOrEmpty(i)).ToList(); //可能是多条数据的拼
            // Here true marks a failure and becomes result 1 in the JSON reply, with msg naming
            // the failing order.
            bool result=false;
            string msg="";
            JavaScriptSerializer ser = new JavaScriptSerializer();
            // The cooperator list is parsed once for the whole batch and is only used after a
            // successful CompleteStatus save.
            var coopList=ser.Deserialize(cooperators, typeof(List<SimpleItemList>)) as List<SimpleItemList>;
            // Declared outside the loop, so after it ends this holds the target step resolved for
            // the last order processed.
            WorkFlowStep wfsNext=null;
            foreach (var no in nos)
            {
                // The first failing order breaks the loop; changes already staged for earlier
                // orders are never saved, because SaveChanges runs only when result stays false.
                Order order = Context.Order.FirstOrDefault(i => i.OrderNo == no);
                if (order == null)
                {
                    result = true;
                    msg = string.Format("订单：{0}未找到", no);
                    break;
                }
                // The current step is the order's first OrderFlow row with IsFinished false.
                OrderFlow currentOF = Context.OrderFlow.FirstOrDefault(i => i.IsFinished == false && i.OrderNo == order.OrderNo);
                if (currentOF == null)
                {
                    result = true;
                    msg = string.Format("订单：{0}当前步骤未找到", order.OrderName);
                    break;
                }
                //如果是主办人操作需要验证责任人
                if (checkMain.HasValue && checkMain.Value)
                {
                    // With checkMain true, only the user currently responsible for the step may
                    // move the order.
                    if (!(currentOF.UserId == GetLoginUser().UserId))
                    {
                        result = true;
                        msg = string.Format("订单：{0}您不是责任人", order.OrderName);
                        break;
                    }
                }
                //订单工单流转到卡片状态表示结束
                if (NextType == "CompleteStatus")
                {
                    //自己流转自己交给其他人的情况 （↑先判断CT与主责任人操作组合的情况）
                    if (currentOF.WorkFlowStepNo == WorkFlowStepNo)
                    {
                        // Choosing the step the order already sits in is rejected, so an order
                        // cannot be passed to its own current step.
                        result = true;
                        msg = string.Format("订单：{0}责任人相同,不可流转至自己名下", order.OrderName);
                        break;
                    }
                    // The current row is closed before the target step is checked; if that check
                    // fails, the break leaves this change unsaved.
                    currentOF.IsFinished = true;
                    currentOF.EndDate = DateTime.Now;
                    wfsNext= Context.WorkFlowStep.FirstOrDefault(i => i.WorkFlowStepNo == WorkFlowStepNo);
                    if (wfsNext == null)
                    {
                        result = true;
                        msg = string.Format("订单：下一步未通过步骤解析！");
                        break;
                    }

                    // The order's status follows the target step, e.g. a step with StatusNo 3 sets
                    // OrderStatusNo to 3.
                    order.OrderStatusNo = wfsNext.StatusNo;
                    OrderFlow newOF = new OrderFlow()
                    {
                        OrderNo = no,
                        WorkFlowNo = order.WorkFlowNo.Value,
                        WorkFlowStepNo = WorkFlowStepNo.Value,
                        BeginDate = DateTime.Now
                    };
                    //流转到最后一步是结束
                    if (wfsNext.IsEndPoint)
                    {
                        // An end-point step gets a row that is finished at creation with zero
                        // duration, assigned to the logged-in user, and the order gets its
                        // completion date.
                        newOF.EndDate = newOF.BeginDate;
                        newOF.IsFinished = true;
                        newOF.UserId = GetLoginUser().UserId;
                        newOF.UserName = GetLoginUser().UserName;
                        order.CompletionDate = DateTime.Now;
                    }
                    else
                    {
                        // A non-final step goes to the chosen UserId, with the user name read from
                        // the User table.
                        newOF.UserId = UserId;
                        User user = Context.User.FirstOrDefault(i => i.UserId == UserId);
                        newOF.UserName = user.UserName;
                        newOF.IsFinished = false;
                    }
                    // The new row is attached through the order's OrderFlow collection, so it is
                    // stored with the same SaveChanges.
                    order.OrderFlow.Add(newOF);
                    //只有发生变化记录日志
                    if (currentOF.UserId !=GetLoginUser().UserId)
                    {
                        // Logged only when the step's responsible user is not the logged-in user;
                        // e.g. user 5 moving a step owned by user 8 writes a log, while user 8
                        // moving it does not.
                        OrderLog ol = new OrderLog();
                        ol.IsPublic = true;
                        ol.OrderNo = no;
                        ol.UserName = GetLoginUser().UserName;
                        if (newOF.IsFinished)
                            ol.Operation = string.Format("{0}环节办理完毕。", currentOF.WorkFlowStep.WorkFlowStepName);
                        else
                            ol.Operation = string.Format("{0}环节办理完毕，下一环节责任人“{1}”。", currentOF.WorkFlowStep.WorkFlowStepName, newOF.UserName);
                        ol.LogDate = DateTime.Now;
                        Context.OrderLog.Add(ol);
                    }
                }
                else //仅仅是转交给其他人
                {
                    // If the chosen user already owns the step, nothing changes, no log is written
                    // and the reply still reports result 0.
                    if (currentOF.UserId != UserId)
                    {
                        User user = Context.User.FirstOrDefault(i => i.UserId == UserId);
                        // The old name is read before the row is overwritten so the log can show
                        // both names.
                        string formerUserName = currentOF.UserName;
                        currentOF.UserId = UserId;
                        currentOF.UserName = user.UserName;
                        OrderLog ol = new OrderLog();
                        ol.IsPublic = true;
                        ol.OrderNo = no;
                        ol.UserName = GetLoginUser().UserName;
                        ol.Operation = string.Format("{0}环节责任人由“{1}”变更为“{2}”。", currentOF.WorkFlowStep.WorkFlowStepName, formerUserName, user.UserName);
                        ol.LogDate = DateTime.Now;
                        Context.OrderLog.Add(ol);
                    }
                }
            }
            // Every exit from the loop by break sets result true, so this branch reports the
            // stored message without saving.
            if (result == true)
            {
                reJO.Data = new { result = 1, msg = msg };
            }
            else
            {
                reJO.Data = new { result = 0 };
                try
                {
                    // One save commits all orders in the batch; cooperators are handled afterwards
                    // because AddOrderCooperator saves on its own. It receives the raw
                    // comma-separated OrderNo and the CtInvolved flag of wfsNext, which relies on
                    // every order moving to the same step.
                    Context.SaveChanges();
                    //因为是自己流转到自己的情况需要协办人支持多批修改，而协办人的保存是立即保存，所以放到SAVE之后
                    if (NextType == "CompleteStatus")
                    {
                        //更新当前环节的协办人（wfsNext是最后被解析的订单下一步，但加入WorkFlowStepNo限定条件让subfunction能获得想要的值），必定所有订单应该流转至同一步骤,所以在内存中解析出当前步骤
                        //订单当前环节的人员变化（成员添加）
                        AddOrderCooperator(OrderNo, WorkFlowStepNo, coopList,(wfsNext != null && wfsNext.CtInvolved.HasValue && wfsNext.CtInvolved.Value));
                    }
                }
                catch (Exception ex)
                {
                    // Save failures are rethrown, so the caller gets an exception rather than a
                    // JSON result.
                    throw ex;
                }

            }
            // Replies are { result: 1, msg } on failure and { result: 0 } on success.
            return reJO;
        }


        /// <summary>
        /// 改变当前环节的人员
        /// </summary>
        /// <param name="OrderNo"></param>
        /// <param name="cooperators"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0000")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult ChangeCurrentStepCooperators(string OrderNo, string cooperators)
        {
            JsonResult reJO = new JsonResult();
            JavaScriptSerializer ser = new JavaScriptSerializer();
            // Each item's ItemValue is read as an integer user id and ItemText as the user name.
            var coopList = ser.Deserialize(cooperators, typeof(List<SimpleItemList>)) as List<SimpleItemList>;
            WorkFlowStep wfsNext = null;
            Order order = Context.Order.FirstOrDefault(i => i.OrderNo == OrderNo);
            // Both lookups must succeed; a missing order or a missing unfinished flow row returns
            // result 1 with no changes.
            OrderFlow currentOF = order == null ? null : Context.OrderFlow.FirstOrDefault(i => i.IsFinished == false && i.OrderNo == order.OrderNo);
            if (order == null || currentOF==null)
            {
                reJO.Data = new { result = 1 };//条件异常
            }
            else
            {
                //工单在当前这条记录的信息（解析出来不用在插入前先查询毕竟只有本地就操作，速度应该可以接受）
                List<OrderUser> coopListInCurrent = Context.OrderUser.Where(i => i.OrderNo == OrderNo && i.WorkFlowStepNo == currentOF.WorkFlowStepNo).ToList();
                //当前协办人信息（第二步清理）
                List<OrderUser> coopListInCurrentToBeDel = new List<OrderUser>();

                // This is the current step, not a next one; its CtInvolved flag is copied onto
                // newly added cooperators.
                wfsNext = Context.WorkFlowStep.FirstOrDefault(i => i.WorkFlowStepNo == currentOF.WorkFlowStepNo);
                //新协办人
                foreach (var u in coopList)
                {
                    // Matching is by user id; a non-numeric ItemValue makes int.Parse throw.
                    OrderUser ou = coopListInCurrent.FirstOrDefault(i => i.UserId == int.Parse(u.ItemValue));
                    if (ou == null)
                    {
                        // New people join only as cooperators, never as main.
                        Context.OrderUser.Add(
                                            new OrderUser()
                                             {
                                                 OrderNo = OrderNo,
                                                 WorkFlowStepNo = currentOF.WorkFlowStepNo,
                                                 UserId = int.Parse(u.ItemValue),
                                                 UserName = u.ItemText,
                                                 IsMain = false,//主责任人的设置通过human task 驱动程序完成
                                                 IsCooperator = true,
                                                 CtInvolved = wfsNext.CtInvolved.GetValueOrDefault() ? true : false
                                             });
                    }
                    else
                    {
                        // An existing row for a listed user, including the main one, is flagged as
                        // cooperator.
                        ou.IsCooperator = true;
                    }
                }
                //清理人员
                foreach(OrderUser u in coopListInCurrent)
                {
                    //清理信息
                    if (coopList.FirstOrDefault(i => i.ItemValue == u.UserId.ToString()) == null &&  //不在协办人列表里
                       u.IsMain == false) //不是主办人，主办人不能修改的
                    {
                        // Example: current users {5 main, 7, 9} and submitted [7, 11] add 11, keep
                        // 7, remove 9 and keep 5.
                        coopListInCurrentToBeDel.Add(u);
                    }
                }
                // Removals run only after both scans, against the rows loaded at the start.
                foreach (OrderUser u in coopListInCurrentToBeDel)
                {
                    Context.OrderUser.Remove(u);
                }
                // Additions and removals are committed together in one save.
                Context.SaveChanges();
                reJO.Data = new { result = 0 };//操作成功
            }
            return reJO;
        }

        #endregion


    }
}
