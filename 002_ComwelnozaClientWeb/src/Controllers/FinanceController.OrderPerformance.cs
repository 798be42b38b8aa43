/*
 * Serves order performance data to the client as JSON. GetOrderPerformance reads back the figures
 * already stored on an order and its OrderUser rows. GetAutoPerformance recomputes a pool from
 * company settings, splits it across workflow steps, then evenly across each step's involved
 * users. Both read actions follow the same path: load the order by number, group its OrderUser
 * rows by workflow step into step items, build one user item per row that copies its step's name,
 * number and sort key, then sort both lists. BatchProcessOrderPerformance passes a cleaned list of
 * order numbers to a database procedure and maps its output flag to a status.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;


namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class FinanceController : BaseController
    {

        public JsonResult GetOrderPerformance(string orderNo)
        {

            JsonResult json = new JsonResult();
            // AllowGet lets this action answer GET requests; the MVC default refuses JSON to GET.
            json.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            OrderPerformanceModel result = new OrderPerformanceModel();

            int SYS_ADMINPERCENT = int.Parse(GetCompanySetting(SystemSetting.SysDefaultAdministrativeAllocation));
            decimal CTBASEPERCENT = decimal.Parse(GetCompanySetting(SystemSetting.SysCalculatePerformanceBase));
            //判断绩效类型


            var order = Context.Order.FirstOrDefault(x => x.OrderNo == orderNo);

            result.OrderAmount = order.Amount;
            result.CustomerName = order.Customer.CustomerShortName;
            result.CompleteDate = order.CompletionDate == null ? "" : order.CompletionDate.Value.ToString("yyyy-MM-dd");
            result.CtAmount = order.CtAmount;
            result.CtRatio = order.CtRatio;
            // An order with no stored CtType is reported as type 1.
            result.CtType = order.CtType == null ? 1 : order.CtType.Value;
            result.OrderName = order.OrderName;
            result.OrderNo = order.OrderNo;
            // Profit uses only the first OrderCost row, e.g. Amount 1000 and TotalFee 600 give
            // 400; with no cost rows it stays null rather than equalling the full amount.
            result.OrderProfit = order.OrderCost.Count() == 0 ? null : order.Amount - order.OrderCost.FirstOrDefault().TotalFee;
            result.TransactionDate = order.TransactionDate.ToString("yyyy-MM-dd");
            // ToList loads the active users first, so the projection, including UserId.ToString(),
            // runs in memory.
            result.AvailableUsers = Context.User.Where(x => x.IsActive).ToList().Select(x => new SimpleItemList() { ItemText = x.UserName, ItemValue = x.UserId.ToString() }).ToList();

            // Each step item takes its stored values from the first OrderUser row of that step, so
            // rows of one step are expected to carry the same step-level figures.
            var ousList = order.OrderUser.GroupBy(x => x.WorkFlowStepNo);
            foreach(var item in ousList)
            {

                var ous = item.FirstOrDefault();

                result.Steps.Add(new OrderPerformanceStepItem()
                {
                    CtBase = ous.CtBase,
                    CtRatio = ous.CtStepRatio,
                    StepName = ous.WorkFlowStep.WorkFlowStepName,
                    StepNo = ous.WorkFlowStepNo,
                    SN = ous.WorkFlowStep.SN,
                    CtInvolved = ous.CtInvolved

                });

            }


            foreach (var item in order.OrderUser)
            {


                // Every lookup here finds a step, because the steps were built from these same
                // OrderUser rows.
                result.Users.Add(new OrderPerformanceUserItem()
                {
                    CtInvolved = item.CtInvolved,
                    CtAmount = item.CtAmount,
                    CtBase = item.CtBase,
                    CtRatio = item.CtRatio,
                    CtStepRatio = item.CtStepRatio,
                    IsCooperator = item.IsCooperator,
                    IsMain = item.IsMain,
                    OrderUserId = item.Id,
                    UserId = item.UserId,
                    UserName = item.UserName,
                    StepName = result.Steps.FirstOrDefault(x => x.StepNo == item.WorkFlowStepNo).StepName,
                    StepNo = result.Steps.FirstOrDefault(x => x.StepNo == item.WorkFlowStepNo).StepNo,
                    StepSN = result.Steps.FirstOrDefault(x => x.StepNo == item.WorkFlowStepNo).SN

                });

            }

            result.Steps = result.Steps.OrderBy(x => x.SN).ToList();
            // Users are ordered by step sequence, then by UserId within a step.
            result.Users = result.Users.OrderBy(x => x.StepSN).ThenBy(x => x.UserId).ToList();

            foreach(var item in result.Steps)
            { 
                
                // For involved steps that have a ratio, the step's ratio and base are replaced by
                // the values on the first user of that step in the sorted list, i.e. the one with
                // the lowest UserId.
                if (item.CtRatio!=null && item.CtInvolved != null && item.CtInvolved == true)
                {
                    var u = result.Users.FirstOrDefault(x => x.StepNo == item.StepNo);
                    if (u != null)
                    {
                        item.CtInvolved = true;
                        item.CtRatio = u.CtStepRatio;
                        item.CtBase = u.CtBase;
                    }


                }
                
            }

            foreach(var item in order.OrderMemo)
            {

                // Each memo becomes text, creator and a creation time formatted with Chinese date
                // and time units.
                result.Memo.Add(new SimpleItemList() { ItemText = item.Memo, ItemValue = item.Creator, Addition1 = item.Createtime.ToString("yyyy年MM月dd HH时mm分ss秒") });


            }


            json.Data = new { status = 0, order = result };

            return json;

        }

        /// <summary>
        /// 自动计算绩效&返回数据
        /// </summary>
        /// <param name="orderNo"></param>
        /// <returns></returns>
        public JsonResult GetAutoPerformance(string orderNo)
        {
            JsonResult json = new JsonResult();
            json.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            OrderPerformanceModel result = new OrderPerformanceModel();

            int SYS_ADMINPERCENT = int.Parse(GetCompanySetting(SystemSetting.SysDefaultAdministrativeAllocation));
            decimal CTBASEPERCENT = decimal.Parse(GetCompanySetting(SystemSetting.SysCalculatePerformanceBase));
            //判断绩效类型



            var order = Context.Order.FirstOrDefault(x => x.OrderNo == orderNo);

            //绩效计算



            result.OrderName = order.OrderName;
            result.OrderNo = order.OrderNo;
            result.TransactionDate = order.TransactionDate.ToString("yyyy-MM-dd");
            result.OrderAmount = order.Amount;
            result.OrderProfit = order.OrderCost.Count() == 0 ? null : order.Amount - order.OrderCost.FirstOrDefault().TotalFee;

            result.CustomerName = order.Customer.CustomerShortName;
            result.CompleteDate = order.CompletionDate == null ? "" : order.CompletionDate.Value.ToString("yyyy-MM-dd"); 
            // Type and ratio come from the company settings, not from the values stored on the
            // order, so this result can differ from GetOrderPerformance.
            result.CtType = SYS_ADMINPERCENT;
            result.CtRatio = CTBASEPERCENT;
            if (result.CtType == 1)
            {//固定金额模式
                // Type 1 takes a percentage of the order amount, e.g. 10000 at ratio 5 gives
                // 500.00.
                result.CtAmount = Math.Round(result.OrderAmount * result.CtRatio.Value / 100, 2);

            }
            else
            {

                // Any other type takes the percentage of profit instead; without cost rows there
                // is no profit, so no pool is computed.
                if (result.OrderProfit != null)
                {
                    result.CtAmount= Math.Round(result.OrderProfit.Value * result.CtRatio.Value / 100, 2);
                }
                else
                {
                    result.CtAmount= null;

                }


            }
            //绩效计算

            result.AvailableUsers = Context.User.Where(x => x.IsActive).ToList().Select(x => new SimpleItemList() { ItemText = x.UserName, ItemValue = x.UserId.ToString() }).ToList();

            foreach (var steps in order.OrderUser.GroupBy(x => x.WorkFlowStepNo))
            {

                var ous = steps.FirstOrDefault();

                OrderPerformanceStepItem item = new OrderPerformanceStepItem();

                item.StepName = ous.WorkFlowStep.WorkFlowStepName;
                item.StepNo = ous.WorkFlowStepNo;
                item.SN = ous.WorkFlowStep.SN;

                // Involvement and percentage come from the workflow step definition, not from the
                // stored OrderUser values.
                item.CtInvolved = ous.WorkFlowStep.CtInvolved;
                item.CtRatio = ous.WorkFlowStep.CtPercent;

                // A step gets a base only when it is involved, has a percentage and the pool
                // exists, e.g. 500 at 30 gives 150.00; otherwise CtBase is left unset.
                if (item.CtInvolved != null)
                {

                    if (item.CtInvolved.Value)
                    {
                        if (item.CtRatio != null)
                        {
                            if (result.CtAmount != null)
                            {
                                item.CtBase = Math.Round(result.CtAmount.Value * item.CtRatio.Value / 100, 2);
                            }
                        }
                    }
                }

                result.Steps.Add(item);
            }



            foreach (var item in order.OrderUser)
            {

                // The step always exists here, since steps were built from the same rows; each
                // user copies the whole step base, which is split further down.
                var s = result.Steps.FirstOrDefault(x => x.StepNo == item.WorkFlowStepNo);

                OrderPerformanceUserItem ou = new OrderPerformanceUserItem();

                ou.CtInvolved =s.CtInvolved;
                ou.CtBase = s.CtBase;


                ou.IsCooperator = item.IsCooperator;
                ou.IsMain = item.IsMain;

                ou.OrderUserId = item.Id;
                ou.UserId = item.UserId;
                ou.UserName = item.UserName;

                ou.StepName = result.Steps.FirstOrDefault(x => x.StepNo == item.WorkFlowStepNo).StepName;
                ou.StepNo = result.Steps.FirstOrDefault(x => x.StepNo == item.WorkFlowStepNo).StepNo;
                ou.StepSN = result.Steps.FirstOrDefault(x => x.StepNo == item.WorkFlowStepNo).SN;

                result.Users.Add(ou);
               

            }

            result.Steps = result.Steps.OrderBy(x => x.SN).ToList();
            // Sorting by step sequence and UserId fixes the user order that the later stable
            // re-sort keeps within each step.
            result.Users = result.Users.OrderBy(x => x.StepSN).ThenBy(x => x.UserId).ToList();
            //计算奖金

            foreach (var steps in result.Users.Where(x => x.CtInvolved == true).GroupBy(x => x.StepNo))
            {
                var list = steps.ToList();
                // Involved users of a step share it evenly, e.g. 3 users get 33.33 each; rounded
                // shares need not add up exactly to 100.
                double ratio = Math.Round(100d / list.Count, 2);
                // All users of a step carry the same base, so the first one's is used; a null base
                // gives a null share, and those users get a ratio but no amount.
                decimal? amount = list.FirstOrDefault().CtBase / list.Count;

                foreach (var user in list)
                {

                    user.CtRatio = (decimal)ratio;
                    if (amount != null)
                    {
                        // With base 150 and 7 users each gets 21.43, so rounded amounts can total
                        // slightly more or less than the base.
                        user.CtAmount = Math.Round(amount.Value, 2);
                    }

                }

            }

            // The final order is by step number, replacing the sequence order; OrderBy is stable,
            // so users keep their UserId order within a step.
            result.Steps = result.Steps.OrderBy(x => x.StepNo).ToList();
            result.Users = result.Users.OrderBy(x => x.StepNo).ToList();

            json.Data = new { status = 0, order = result };
            return json;
        }

        /// <summary>
        /// 批量结算
        /// </summary>
        /// <param name="OrderNos"></param>
        /// <returns></returns>
        public JsonResult BatchProcessOrderPerformance(string OrderNos)
        {
            // JsonRequestBehavior keeps its default here, so a GET request is refused.
            JsonResult json = new JsonResult();

            // Empty entries are dropped and the rest rejoined with the configured separator, e.g.
            // "A,,B," becomes A and B joined by that separator.
            OrderNos = string.Join(SystemSetting.Separator, OrderNos.Split(',').Where(x => x != "").ToList());

            // The procedure reports its outcome through this integer output parameter.
            System.Data.Entity.Core.Objects.ObjectParameter result = new System.Data.Entity.Core.Objects.ObjectParameter("RESULT", typeof(int));

            Context.BatchProcessOrderPerformance(OrderNos, SystemSetting.Separator, result);

            // An output of 1 is passed on as status 1; any other value gives status 0.
            if ((int)result.Value == 1)
            {
                json.Data = new { status = 1 };
                return json;
            }
            else
            {
                json.Data = new { status = 0 };
                return json;
            }
        }
    }
}
