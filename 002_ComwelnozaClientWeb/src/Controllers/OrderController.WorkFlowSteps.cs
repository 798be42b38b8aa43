/*
 * Serves two JSON endpoints for the order workflow. The first lists the steps that may follow a
 * given step in a workflow. The second lists the users assigned to a step and says whether that
 * step ends the workflow. Both look up rows through the shared Context and answer with a
 * NoEntityFound result when a lookup misses. Otherwise they wrap a list of value/text pairs in a
 * Success result. Step and user references are stored as comma-separated number strings, which are
 * parsed into integers before querying.
 */
namespace Com._welnoza.ClientWeb.Controllers
{
    using Com._welnoza.ClientWeb.Common;
    using Com._welnoza.ClientWeb.Database;
    using Com._welnoza.ClientWeb.Models;
    using Com._welnoza.ClientWeb.Utilities;
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Web.Mvc;

    /// <summary>
    /// Class OrderController.
    /// </summary>
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// 获得下一步工作流选项
        /// </summary>
        /// <param name="WorkFlowNo">工作流编码</param>
        /// <param name="WorkFlowStepNo">工序流程编码</param>
        /// <returns>JsonResult.</returns>
        [Permission(PermissionNo = "P0000")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult GetWorkFlowNextSteps(int WorkFlowNo, int WorkFlowStepNo)
        {
            JsonResult jr = new JsonResult();
            // AllowGet lets this result be serialized for GET requests, which MVC otherwise
            // refuses for JSON.
            jr.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            var wf = Context.WorkFlow.FirstOrDefault(o => o.WorkFlowNo == WorkFlowNo);
            if (wf == null)
            {
                jr.Data = new ResultMsg<ErrorCode, string>(
                    ErrorCode.NoEntityFound,
                    MSG_NoEntityFound);
                return jr;
            }

            var list = new System.Collections.Generic.List<Common.SimpleItemList>();
            // A step number of 0 means there is no current step, so the workflow's step flagged
            // IsBeginPoint is used. Otherwise the given step must belong to this workflow; for
            // example, workflow 5 with step 0 picks workflow 5's begin point.
            var step = WorkFlowStepNo == 0
                ? Context.WorkFlowStep.FirstOrDefault(o => o.WorkFlowNo == WorkFlowNo && o.IsBeginPoint)
                : Context.WorkFlowStep.FirstOrDefault(o => o.WorkFlowNo == WorkFlowNo && o.WorkFlowStepNo == WorkFlowStepNo);

            if (step == null)
            {
                jr.Data = new ResultMsg<ErrorCode, string>(
                    ErrorCode.NoEntityFound,
                    MSG_NoEntityFound);
                return jr;
            }
            if (!string.IsNullOrEmpty(step.FollowupSteps))
            {
                // FollowupSteps such as "3,7" becomes [3, 7]; an empty or non-numeric piece makes
                // Convert.ToInt32 throw.
                var stepNos = step.FollowupSteps.Split(',').Select(
                    o => Convert.ToInt32(o)).ToList();
                list = Context.WorkFlowStep.Where(
                    o => stepNos.Contains(o.WorkFlowStepNo)).
                    Select(o => new Common.SimpleItemList
                    {
                        ItemValue = o.WorkFlowStepNo.ToString(),
                        ItemText = o.WorkFlowStepName
                    }).ToList();
            }
            // When the step has no follow-ups, an empty list is still returned with Success.
            jr.Data = new ResultMsg<ErrorCode, System.Collections.Generic.List<Common.SimpleItemList>>(
               ErrorCode.Success,
               list);
            return jr;
        }

        /// <summary>
        /// 获得工作流所有用户
        /// </summary>
        /// <param name="WorkFlowStepNo">工序流程编码</param>
        /// <returns>JsonResult.</returns>
        [Permission(PermissionNo = "P0000")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult GetWorkFlowStepUsers(int WorkFlowStepNo)
        {
            JsonResult jr = new JsonResult();
            jr.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            var list = new System.Collections.Generic.List<Common.SimpleItemList>();

            // The step is found by its number alone, without a workflow number.
            var step = Context.WorkFlowStep.FirstOrDefault(o => o.WorkFlowStepNo == WorkFlowStepNo);
            if (step == null)
            {
                jr.Data = new ResultMsg<ErrorCode, string>(
                    ErrorCode.NoEntityFound,
                    MSG_NoEntityFound);
                return jr;
            }
            if (!string.IsNullOrEmpty(step.UserIds))
            {
                // UserIds such as "4,9" becomes {4, 9}; int.Parse throws on an empty or
                // non-numeric piece.
                var userIds = Array.ConvertAll(step.UserIds.Split(','), s => int.Parse(s));
                // ToList loads the matching users into memory first, so the projection with
                // UserId.ToString runs in .NET rather than in the database query.
                list = Context.User.Where(o => userIds.Contains(o.UserId)).ToList().Select(o => new Common.SimpleItemList
                    {
                        ItemValue = o.UserId.ToString(),
                        ItemText = o.UserName
                    }).ToList();
            }
            // The third value tells the caller whether this step ends the workflow, as the string
            // "IsEndPoint" or "NotEndPoint".
            jr.Data = new ResultMsg<ErrorCode, System.Collections.Generic.List<Common.SimpleItemList>, string>(
                ErrorCode.Success,
                list,
                step.IsEndPoint ? "IsEndPoint" : "NotEndPoint");

            return jr;
        }
    }
}
