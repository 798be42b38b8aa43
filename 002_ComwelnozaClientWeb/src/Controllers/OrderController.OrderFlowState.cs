/*
 * Answers two JSON GET requests about an order's workflow: what may happen next, and who is
 * working on the current step. Both read the order's unfinished OrderFlow row and its
 * WorkFlowStep. They then expand comma-separated step and user id lists into value/text pairs from
 * the WorkFlowStep and User tables. Results are wrapped as IsSuccess 0 with a Model, or IsSuccess
 * 1 with MSG_NoEntityFound when no unfinished flow exists.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// Builds the choices for advancing an order: the last user and step, the follow-up steps,
        /// whether the step ends the flow, its co-operators and the step's team.
        /// </summary>
        [Permission(PermissionNo = "P0000")]
        public JsonResult GetOrderNextStep(string OrderNo)
        {
            JsonResult result = new JsonResult { JsonRequestBehavior = System.Web.Mvc.JsonRequestBehavior.AllowGet };

            // Only one unfinished flow per order is read; if several match, FirstOrDefault picks
            // one.
            OrderFlow of = Context.OrderFlow.FirstOrDefault(o => (o.IsFinished == false) && (o.OrderNo == OrderNo));  //pending (not finished) orders

            JSOrderNextStep nextStep = new JSOrderNextStep();
            if (of == null)
            { //not found
                result.Data = new { IsSuccess = 1, Msg = MSG_NoEntityFound };
            }
            else  //got it
            {
                nextStep.UserName = of.UserName;   //last check user

                WorkFlowStep wfs = of.WorkFlowStep;
                nextStep.StepName = wfs.WorkFlowStepName;   //last step name

                // FollowupSteps "3,5" parses to [3,5], and WorkFlowStep rows 3 and 5 come back
                // with the number as ItemValue and the name as ItemText. An entry int.Parse cannot
                // read, such as an empty one in "3,,5", throws. An empty string leaves FollowUps
                // unset.
                if (!string.IsNullOrEmpty(wfs.FollowupSteps))
                {
                    List<int> stepNos = wfs.FollowupSteps.Split(',').Select(str => int.Parse(str)).ToList();
                    nextStep.FollowUps = Context.WorkFlowStep.Where(model => stepNos.Contains(model.WorkFlowStepNo)).Select(m => new SimpleItemList() { ItemValue = m.WorkFlowStepNo.ToString(), ItemText = m.WorkFlowStepName }).ToList();
                }

                nextStep.IsEndPoint = wfs.IsEndPoint;

                //set default co-operators
                nextStep.Cooperators = Context.OrderUser.Where(m => m.OrderNo == OrderNo && m.IsMain == false && m.WorkFlowStepNo == of.WorkFlowStepNo).ToList().Select(m => new SimpleItemList() { ItemValue = m.UserId.ToString(), ItemText = m.UserName }).ToList();

                if (!string.IsNullOrEmpty(wfs.UserIds))
                {
                    // Same parsing as the follow-up list, so a non-numeric entry throws here too.
                    int[] userIds = Array.ConvertAll(wfs.UserIds.Split(','), str => int.Parse(str));
                    nextStep.TeamUserIds = Context.User.Where(m => userIds.Contains(m.UserId)).Select(m => new SimpleItemList() { ItemValue = m.UserId.ToString(), ItemText = m.UserName }).ToList();
                }
                result.Data = new { IsSuccess = 0, Model = nextStep };
            }

            return result;
        }


        /// <summary>
        /// Reuses JSOrderNextStep for the current step only, adding UserId and leaving FollowUps
        /// and IsEndPoint at their defaults.
        /// </summary>
        [Permission(PermissionNo = "P0000")]
        public JsonResult GetOrderCurrentStep(string OrderNo)
        {
            JsonResult result = new JsonResult { JsonRequestBehavior = System.Web.Mvc.JsonRequestBehavior.AllowGet };

            OrderFlow of = Context.OrderFlow.FirstOrDefault(o => (o.IsFinished == false) && (o.OrderNo == OrderNo));  //pending (not finished) orders

            JSOrderNextStep nextStep = new JSOrderNextStep();
            if (of == null)
            { //not found
                result.Data = new { IsSuccess = 1, Msg = MSG_NoEntityFound };
            }
            else  //got it
            {
                nextStep.UserId = of.UserId;
                nextStep.UserName = of.UserName;   //last check user
                WorkFlowStep wfs = of.WorkFlowStep;
                nextStep.StepName = wfs.WorkFlowStepName;   //last step name

                //set current co-operators
                nextStep.Cooperators = Context.OrderUser.Where(m => m.OrderNo == OrderNo && m.IsMain == false && m.WorkFlowStepNo == of.WorkFlowStepNo).ToList().Select(m => new SimpleItemList() { ItemValue = m.UserId.ToString(), ItemText = m.UserName }).ToList();

                if (!string.IsNullOrEmpty(wfs.UserIds))
                {
                    int[] userIds = Array.ConvertAll(wfs.UserIds.Split(','), str => int.Parse(str));
                    nextStep.TeamUserIds = Context.User.Where(m => userIds.Contains(m.UserId)).Select(m => new SimpleItemList() { ItemValue = m.UserId.ToString(), ItemText = m.UserName }).ToList();
                }

                result.Data = new { IsSuccess = 0, Model = nextStep };
            }

            return result;
        }
    }
}
