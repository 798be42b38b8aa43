using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using MvcPager;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Data.Entity.SqlServer;
using System.ComponentModel;
using System.Web;
using System.Data;
using System.Transactions;
using System.Data.Common;
using System.Net.Mail;
using System.Management;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class SystemController : BaseController
    {

        #region Components of work flow
        /// Maintain Get, Add, Delete, Update methods for component of workflow
        /// In workflow step, we have two special workflow steps:
        /// 1. A step which is called "New". It must be the first one of workflow steps after order is created
        /// 2. A step which is called "Finsh". It must be the letst one of workflow steps before order is changed from active to inactive.

        /// <summary>
        /// List all work flows
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0705")]
        public ActionResult WorkFlow()
        {
            // Active workflows come first; no order is set among workflows with the same flag.
            var result = Context.WorkFlow.OrderByDescending(p => p.IsActive).ToList();
            return View(result);
        }

        /// <summary>
        /// Get specified work flow
        /// </summary>
        /// <param name="WorkFlowNo"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0705")]
        public JsonResult GetWorkFlow(int WorkFlowNo)
        {
            // GET must be allowed explicitly, otherwise MVC refuses to return JSON for GET
            // requests.
            var result = new JsonResult { JsonRequestBehavior = JsonRequestBehavior.AllowGet };
            var rw = Context.WorkFlow.FirstOrDefault(p => p.WorkFlowNo == WorkFlowNo);
            if (rw == null)
            {
                //no such record
                result.Data = new { status = 1, ret = MSG_NoEntityFound };
                return result;
            }

            // status 0 means success and status 1 means not found; the client reads these codes.
            result.Data = new { status = 0, data = new { rw.WorkFlowNo, rw.WorkFlowName, rw.WorkFlowDescription, rw.IsActive } };
            return result;
        }

        /// <summary>
        /// Add a new work flow
        /// Principle nessary nodes: the first step and the last step
        /// It needs the first step and the last step when trying to add a new work flow
        /// </summary>
        /// <param name="workflow"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0705", IsJson = true)]
        public JsonResult AddWorkFlow(WorkFlow workflow)
        {
            var result = new JsonResult();
            // The posted IsActive is inverted before saving, so the stored flag is the opposite of
            // the submitted value; UpdateWorkFlow applies the same inversion.
            workflow.IsActive = !workflow.IsActive;
            var oses = Context.OrderStatus.ToList();
            try
            {
                /// Create the first step with the status "New" when the new order is created
                var ws1 = new WorkFlowStep
                {
                    WorkFlowStepName = "Bestellung erstellt",
                    IsBeginPoint = true,
                    IsEndPoint = false,
                    IsSystemReserved = true,
                    StatusNo = oses.First(p => p.StatusName == "Bestellung erstellt").StatusNo,
                    SN = "1"
                };

                /// Create the last step
                var ws2 = new WorkFlowStep
                {
                    WorkFlowStepName = "Bestellung abgeschlossen",
                    IsBeginPoint = false,
                    IsEndPoint = true,
                    IsSystemReserved = true,
                    StatusNo = oses.First(p => p.StatusName == "Bestellung abgeschlossen").StatusNo,
                    SN = "100"
                };

                // Both fixed steps are added through the navigation collection, so they get this
                // workflow's number when it is saved together with it.
                workflow.WorkFlowStep.Add(ws1);
                workflow.WorkFlowStep.Add(ws2);
                Context.WorkFlow.Add(workflow);
                Context.SaveChanges();

                /// Reload the saved first step
                var firststep = Context.WorkFlowStep.FirstOrDefault(p => p.WorkFlowStepNo == ws1.WorkFlowStepNo);

                /// In database table 'WorkFlowStep, set the next step of "Bestellung erstellt" (first step) is "Bestellung abgeschlossen" (last step) 
                if (firststep != null) firststep.FollowupSteps = ws2.WorkFlowStepNo.ToString();
                Context.SaveChanges();
                result.Data = new { status = 0 };
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        /// <summary>
        /// Delete specified work flow
        /// </summary>
        /// <param name="WorkFlowNo"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0705", IsJson = true)]
        public JsonResult DeleteWorkFlow(int WorkFlowNo)
        {
            var result = new JsonResult();
            var rw = Context.WorkFlow.FirstOrDefault(p => p.WorkFlowNo == WorkFlowNo);
            if (rw == null)
            {
                //no such record
                result.Data = new { status = 1, ret = MSG_NoEntityFound };
                return result;
            }
            /// Delete the related work flow steps before the work flow itself
            const string sql = @"DELETE FROM WorkFlowStep WHERE WorkFlowNo = @WorkFlowNo;";
            var paramList = new DbParameter[] { new SqlParameter { ParameterName = "@WorkFlowNo", Value = WorkFlowNo } };
            Context.Database.ExecuteSqlCommand(sql, paramList);

            Context.WorkFlow.Remove(rw);
            Context.SaveChanges();

            result.Data = new { status = 0 };
            return result;
        }

        /// <summary>
        /// Update work flow
        /// </summary> 
        /// <param name="workflow"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0705", IsJson = true)]
        public JsonResult UpdateWorkFlow(WorkFlow workflow)
        {
            var result = new JsonResult();
            var rw = Context.WorkFlow.FirstOrDefault(p => p.WorkFlowNo == workflow.WorkFlowNo);
            if (rw == null)
            {
                //no such record
                result.Data = new { status = 1, ret = MSG_NoEntityFound };
                return result;
            }

            rw.WorkFlowName = workflow.WorkFlowName;
            rw.WorkFlowDescription = workflow.WorkFlowDescription;
            // Inverted in the same way as in AddWorkFlow, so add and edit forms share one meaning
            // for the submitted flag.
            rw.IsActive = !workflow.IsActive;

            Context.SaveChanges();
            result.Data = new { status = 0 };
            return result;
        }

        /// <summary>
        /// Maintain component of work flow
        /// A work flow contains necessary components: the first and the last component
        /// For any current component or new component added while maintaining work flow, it is necessary to add the first component first.(When the first component added successfully, it automatically add last component of workflow, then add current components)
        /// 
        /// Add new component of specified workflow
        /// </summary>
        /// <param name="Users"></param>
        /// <param name="FollowUps"></param>
        /// <param name="WorkFlowNo"></param>
        /// <param name="StatusNo"></param>
        /// <param name="WorkFlowStepName"></param>
        /// <param name="SN"></param>
        /// <param name="CtPercent"></param>
        /// <param name="CtInvolved"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0705", IsJson = true)]
        public JsonResult AddWorkFlowStep(string Users, string FollowUps, int WorkFlowNo, int StatusNo,
            string WorkFlowStepName, string SN, decimal? CtPercent, bool? CtInvolved)
        {
            var result = new JsonResult();
            var rw = Context.WorkFlow.FirstOrDefault(p => p.WorkFlowNo == WorkFlowNo);
            if (rw == null)
            {
                // no such record of workflow
                result.Data = new { status = 1, ret = MSG_NoEntityFound };
                return result;
            }
            var ws = new WorkFlowStep();
            try
            {
                ws.WorkFlowStepName = WorkFlowStepName;
                // This value is overwritten by the posted CtInvolved further down, so the step
                // ends up with the posted value, which may be null.
                ws.CtInvolved = true;
                var ser = new JavaScriptSerializer();
                // An empty or missing Users string leaves UserIds unset; the JSON is expected to
                // be an array of strings that CombineIds merges into one stored value.
                if (!string.IsNullOrEmpty(Users))
                {
                    var list = ser.Deserialize(Users, typeof(List<string>)) as List<string>;
                    ws.UserIds = CombineIds(list);
                }
                if (!string.IsNullOrEmpty(FollowUps))
                {
                    var list = ser.Deserialize(FollowUps, typeof(List<string>)) as List<string>;
                    ws.FollowupSteps = CombineIds(list);
                }
                ws.StatusNo = StatusNo;
                ws.WorkFlowNo = rw.WorkFlowNo;
                ws.SN = SN;
                // Steps added here are never begin, end or system reserved; only AddWorkFlow
                // creates those.
                ws.IsBeginPoint = false;
                ws.IsEndPoint = false;
                ws.IsSystemReserved = false;
                ws.CtInvolved = CtInvolved;
                // CtPercent is rounded to two decimals, e.g. 12.345 becomes 12.34 and 12.355
                // becomes 12.36, since Math.Round rounds halves to even by default.
                ws.CtPercent = !CtPercent.HasValue ? (decimal?)null : Math.Round(CtPercent.Value, 2);
                // A share is kept only when CtInvolved is true; null or false always clears
                // CtPercent, whatever was posted.
                if (!CtInvolved.HasValue || !CtInvolved.Value) ws.CtPercent = null;
                
                // Add current component of work flow
                Context.WorkFlowStep.Add(ws);
                Context.SaveChanges();
                result.Data = new { status = 0 };
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        /// <summary>
        /// Update Component of work flow
        /// </summary>
        /// <param name="Users"></param>
        /// <param name="FollowUps"></param>
        /// <param name="WorkFlowNo"></param>
        /// <param name="WorkFlowStepNo"></param>
        /// <param name="StatusNo"></param>
        /// <param name="WorkFlowStepName"></param>
        /// <param name="SN"></param>
        /// <param name="CtPercent"></param>
        /// <param name="CtInvolved"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0705", IsJson = true)]
        public JsonResult UpdateWorkFlowStep(string Users, string FollowUps, int WorkFlowNo,
            int WorkFlowStepNo, int StatusNo, string WorkFlowStepName, string SN, decimal? CtPercent, bool? CtInvolved)
        {
            var result = new JsonResult();
            var rw = Context.WorkFlow.FirstOrDefault(p => p.WorkFlowNo == WorkFlowNo);
            if (rw == null)
            {
                // no such record of workflow
                result.Data = new { status = 1, ret = MSG_NoEntityFound };
                return result;
            }
            // The step is looked up by its number alone and is not checked against WorkFlowNo, so
            // the workflow check above only proves that workflow exists.
            var ws = Context.WorkFlowStep.FirstOrDefault(p => p.WorkFlowStepNo == WorkFlowStepNo);
            if (ws == null)
            {
                // no such record of workflow step
                result.Data = new { status = 1, ret = MSG_NoEntityFound };
                return result;
            }

            ws.WorkFlowStepName = WorkFlowStepName;

            var ser = new JavaScriptSerializer();
            // An empty Users or FollowUps string keeps the stored value, so this path cannot clear
            // assigned users or follow-up steps.
            if (!string.IsNullOrEmpty(Users))
            {
                var list = ser.Deserialize(Users, typeof(List<string>)) as List<string>;
                ws.UserIds = CombineIds(list);
            }
            if (!string.IsNullOrEmpty(FollowUps))
            {
                var list = ser.Deserialize(FollowUps, typeof(List<string>)) as List<string>;
                ws.FollowupSteps = CombineIds(list);
            }

            ws.StatusNo = StatusNo;
            ws.SN = SN;
            ws.CtInvolved = CtInvolved;
            // Same rounding and clearing rule as in AddWorkFlowStep, so both paths store the share
            // the same way.
            ws.CtPercent = !CtPercent.HasValue ? (decimal?)null : Math.Round(CtPercent.Value, 2);
            if (!CtInvolved.HasValue || !CtInvolved.Value) ws.CtPercent = null;
            Context.SaveChanges();
            result.Data = new { status = 0 };
            return result;
        }

        /// <summary>
        /// Delete specified component of work flow
        /// </summary>
        /// <param name="WorkFlowStepNo"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0705", IsJson = true)]          
        public JsonResult DeleteWorkFlowStep(int WorkFlowStepNo)
        {
            var result = new JsonResult();
            var ws = Context.WorkFlowStep.FirstOrDefault(p => p.WorkFlowStepNo == WorkFlowStepNo);
            if (ws == null)
            {
                result.Data = new { status = 1, ret = MSG_NoEntityFound };
                return result;
            }
            // System-reserved steps, the fixed first and last steps, cannot be deleted, so every
            // workflow keeps its begin and end point.
            if (ws.IsSystemReserved)
            {
                result.Data = new { status = 1, ret = "Standardmäßiger Arbeitsschritt ist nicht erlaubt zum Löschen." };
                return result;
            }
            // Follow-up lists of other steps that name this step are left unchanged.
            Context.WorkFlowStep.Remove(ws);
            Context.SaveChanges();
            result.Data = new { status = 0 };
            return result;
        }

        /// <summary>
        /// View workFlow detail
        /// </summary>
        /// <param name="WorkFlowNo"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0705")]
        public ActionResult WorkFlowDetail(int WorkFlowNo)
        {
            // Verify the parameter is in DB
            var workflow = Context.WorkFlow.FirstOrDefault(p => p.WorkFlowNo == WorkFlowNo);
            // An unknown number throws instead of rendering an empty page.
            if (workflow == null) throw new NoEntityFound();

            // The detail model is built first; name, number and status dropdown are then filled in
            // from the loaded workflow.
            var model = GetWorkFlowDetailMode(WorkFlowNo);
            model.WorkFlowName = workflow.WorkFlowName;
            model.DdlOrderStatus = BindOrderStatusDdl();
            model.WorkFlowNo = workflow.WorkFlowNo;
            return View(model);
        }

        #endregion
    }
}
