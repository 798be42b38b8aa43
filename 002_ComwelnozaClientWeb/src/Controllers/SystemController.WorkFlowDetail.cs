/*
 * Serves the workflow setup and payment-type admin actions of the system controller.
 * GetWorkFlowDetailMode builds a view of one workflow's steps, ordered by SN, turning each step's
 * comma-separated user and follow-up id strings into display options by looking up each id.
 * GetWorkFlowDetail checks that the workflow exists and returns that view as JSON. GetWorkFlowStep
 * returns one step for editing, with candidate user and follow-up lists whose AdditionalValue
 * marks the ones the step references. The payment-type actions list, add and rename PaymentType
 * rows through Context, and every JSON reply is a ResultMsg with code 0 for success and 1 for
 * failure.
 */
namespace Com._welnoza.ClientWeb.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using Com._welnoza.ClientWeb.Database;
    using Com._welnoza.ClientWeb.Models;
    using Com._welnoza.ClientWeb.Utilities;

    public partial class SystemController : BaseController
    {
        /// <summary>
        /// Returns null when no workflow has this number, otherwise one WorkFlowStepModel per step.
        /// WorkFlowName is left unset here; GetWorkFlowDetail fills it in.
        /// </summary>
        public WorkFlowDetailModel GetWorkFlowDetailMode(int WorkFlowNo)
        {
            WorkFlowDetailModel workFlowDetailModel = new WorkFlowDetailModel();
            workFlowDetailModel.DdlOrderStatus = BindOrderStatusDdl();

            WorkFlow workFlow = Context.WorkFlow.FirstOrDefault(q => q.WorkFlowNo == WorkFlowNo);
            if (workFlow == null)
            {
                return null;
            }

            // SN sets the order in which steps are shown.
            List<WorkFlowStep> lstWorkFlowStep = Context.WorkFlowStep.Where(q => q.WorkFlowNo == WorkFlowNo).OrderBy(q => q.SN).ToList();
            List<WorkFlowStepModel> Steps = new List<WorkFlowStepModel>();
            foreach (var item in lstWorkFlowStep)
            {
                WorkFlowStepModel step = new WorkFlowStepModel();
                step.WorkFlowStepNo = item.WorkFlowStepNo;
                step.WorkFlowStepName = item.WorkFlowStepName;
                step.WorkFlowNo = item.WorkFlowNo;
                step.CanMarkComplete = item.CanMarkComplete;
                step.StatusNo = item.StatusNo;
                step.StatusName = item.OrderStatus.StatusName;
                step.FollowUps = new List<ListOption>();
                step.Users = new List<ListOption>();
                step.SN = item.SN;
                step.IsSystemReserved = item.IsSystemReserved;
                step.IsEndPoint = item.IsEndPoint;
                step.IsBeginPoint = item.IsBeginPoint;
                step.CtPercent = item.CtPercent;
                step.CtInvolved = item.CtInvolved;

                // UserIds holds user ids separated by commas, for example "4,7", which yields 4
                // and 7. Each id is looked up on its own, and ids with no matching user are
                // skipped, so Users can be shorter than the string. A non-numeric entry makes
                // int.Parse throw.
                if (!string.IsNullOrEmpty(item.UserIds))
                {
                    List<int> ids = item.UserIds.Split(',').Select(q => int.Parse(q)).ToList();
                    foreach (var id in ids)
                    {
                        var user = Context.User.FirstOrDefault(q => q.UserId == id);
                        if (user != null)
                        {
                            step.Users.Add(new ListOption { OptionText = user.UserName, OptionValue = user.UserId.ToString() });
                        }
                    }
                }

                // Follow-up ids are looked up by step number alone, so a step from any workflow
                // can resolve here. Ids with no matching step are skipped.
                if (!string.IsNullOrEmpty(item.FollowupSteps))
                {
                    List<int> ids = item.FollowupSteps.Split(',').Select(q => int.Parse(q)).ToList();
                    foreach (var id in ids)
                    {
                        var followup = Context.WorkFlowStep.FirstOrDefault(q => q.WorkFlowStepNo == id);
                        if (followup != null)
                        {
                            step.FollowUps.Add(new ListOption { OptionText = followup.WorkFlowStepName, OptionValue = followup.WorkFlowStepNo.ToString() });
                        }
                    }
                }

                step.WorkFlowStepNo = item.WorkFlowStepNo;
                Steps.Add(step);
            }

            workFlowDetailModel.Steps = Steps;

            return workFlowDetailModel;
        }

        [Permission(PermissionNo = "P0705", IsJson = true)]
        public JsonResult GetWorkFlowStep(int WorkFlowNo, int? WorkFlowStepNo)
        {
            JsonResult result = new JsonResult();
            // Both JSON actions allow GET, which JsonResult refuses unless this is set.
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            WorkFlow workFlow = Context.WorkFlow.FirstOrDefault(q => q.WorkFlowNo == WorkFlowNo);
            if (workFlow == null)
            {
                result.Data = new ResultMsg<int, string>(1, MSG_NoEntityFound);
            }
            else
            {
                WorkFlowStepModel step = new WorkFlowStepModel();
                // Every user becomes a candidate option. The rows are loaded into memory before
                // the projection runs. AdditionalValue stays null here and is set to "On" only for
                // users the step lists.
                step.Users = Context.User.ToList().Select(q => new ListOption { OptionText = q.UserName, OptionValue = q.UserId.ToString() }).ToList();
                // Every step of this workflow, including the one being edited, is a follow-up
                // candidate, starting as "Off".
                step.FollowUps = Context.WorkFlowStep.Where(q => q.WorkFlowNo == WorkFlowNo).Select(q => new ListOption { OptionText = q.WorkFlowStepName, OptionValue = q.WorkFlowStepNo.ToString(), AdditionalValue = "Off" }).ToList();
                // With no step number, the reply is an empty step that carries only the candidate
                // lists, which is what a form for a new step needs.
                if (WorkFlowStepNo.HasValue)
                {
                    // The step is found by its number alone, without checking that it belongs to
                    // WorkFlowNo.
                    WorkFlowStep item = Context.WorkFlowStep.FirstOrDefault(q => q.WorkFlowStepNo == WorkFlowStepNo);
                    if (item == null)
                    {
                        result.Data = new ResultMsg<int, string>(1, "此流程步驟不存在");
                        return result;
                    }
                    else
                    {
                        step.WorkFlowStepNo = item.WorkFlowStepNo;
                        step.WorkFlowStepName = item.WorkFlowStepName;
                        step.StatusNo = item.StatusNo;
                        step.SN = item.SN;
                        step.IsSystemReserved = item.IsSystemReserved;
                        step.IsBeginPoint = item.IsBeginPoint;
                        step.IsEndPoint = item.IsEndPoint;
                        step.CtInvolved = item.CtInvolved;
                        step.CtPercent = item.CtPercent;

                        // Here ids are matched as text against OptionValue, not parsed. For "4, 7"
                        // the entry " 7" matches no option, while int.Parse in
                        // GetWorkFlowDetailMode would accept it.
                        if (!string.IsNullOrEmpty(item.UserIds))
                        {
                            List<string> ids = item.UserIds.Split(',').ToList();
                            foreach (var id in ids)
                            {
                                ListOption listOption = step.Users.FirstOrDefault(q => q.OptionValue == id);
                                if (listOption != null)
                                {
                                    listOption.AdditionalValue = "On";
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(item.FollowupSteps))
                        {
                            List<string> ids = item.FollowupSteps.Split(',').ToList();
                            foreach (var id in ids)
                            {
                                ListOption listOption = step.FollowUps.FirstOrDefault(q => q.OptionValue == id);
                                if (listOption != null)
                                {
                                    listOption.AdditionalValue = "On";
                                }
                            }
                        }
                    }
                }

                // Code 0 carries the step model, and codes 1 above carry a message string, so
                // clients must check the code before reading the data.
                result.Data = new ResultMsg<int, WorkFlowStepModel>(0, step);
            }
            return result;
        }

        [Permission(PermissionNo = "P0705", IsJson = true)]
        public JsonResult GetWorkFlowDetail(int WorkFlowNo)
        {
            JsonResult result = new JsonResult();
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            WorkFlow workFlow = Context.WorkFlow.FirstOrDefault(q => q.WorkFlowNo == WorkFlowNo);
            if (workFlow == null)
            {
                result.Data = new ResultMsg<int, string>(1, MSG_NoEntityFound);
            }
            else
            {
                // The workflow was found just above, so this call does not return null here.
                WorkFlowDetailModel workFlowDetail = GetWorkFlowDetailMode(WorkFlowNo);
                workFlowDetail.WorkFlowName = workFlow.WorkFlowName;
                result.Data = new ResultMsg<int, WorkFlowDetailModel>(0, workFlowDetail);
            }

            return result;
        }

        #region 支付类型设置
        [Permission(PermissionNo = "P0706")]
        public ActionResult PaymentTypeList()
        {
            ListModel model = new ListModel();
            // false sorts before true, so rows with IsSystemReversed false come first, each group
            // ordered by TypeName.
            model.PaymentTypes = Context.PaymentType.OrderBy(q=>q.IsSystemReversed).ThenBy(q=>q.TypeName).ToList();
            return View(model);
        }

        [Permission(PermissionNo = "P0706", IsJson = true)]
        [HttpPost]
        public JsonResult AddPaymentType(PaymentType paymentType)
        {
            JsonResult result = new JsonResult();
            // One exact type name is refused with code 1 before anything is inserted. The
            // comparison is case-sensitive and does not trim the name.
            if (paymentType.TypeName == "百度众测")
            { 
                result.Data = new ResultMsg<int, string>(1, "支付类型不合法");
                return result;
            }
            try
            {
                // The bound PaymentType is inserted as posted, including every field the form
                // supplied.
                Context.PaymentType.Add(paymentType);
                Context.SaveChanges();
                result.Data = new ResultMsg<int>(0);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        [Permission(PermissionNo = "P0706", IsJson = true)]
        [HttpPost]
        public JsonResult UpdatePaymentType(PaymentType paymentType)
        {
            JsonResult result = new JsonResult();
            // The row is matched by PaymentTypeNo. A missing row gives code 1, and nothing is
            // written.
            PaymentType item = Context.PaymentType.FirstOrDefault(q=>q.PaymentTypeNo == paymentType.PaymentTypeNo);
            if (item == null)
            {
                result.Data = new ResultMsg<int, string>(1, MSG_NoEntityFound);
            }
            else
            { 
                // Only TypeName is copied from the posted object, so any other posted field is
                // ignored.
                item.TypeName= paymentType.TypeName;
                Context.SaveChanges();
                result.Data = new ResultMsg<int>(0);
            }

            return result;
        }
        #endregion
    }
}
