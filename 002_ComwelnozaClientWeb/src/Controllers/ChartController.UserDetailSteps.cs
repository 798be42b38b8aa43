/*
 * Loads the ordered steps of one workflow into the report model, then gives each row one cell per
 * step listing which users handled that step.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using MvcPager;

namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// 统计图表相关功能控制器
    /// </summary>
    public partial class ChartController : BaseController
    {
        private void QueryStep(UDPModels list, int? workFlowNo)
        {
            // First throws if no workflow has this number; steps are sorted by step number so the
            // columns keep a fixed order.
            list.Steps = Context.WorkFlow.First(p => p.WorkFlowNo == workFlowNo).WorkFlowStep
                .Where(p => p.WorkFlowNo == workFlowNo)
                .OrderBy(p => p.WorkFlowStepNo)
                .Select(p => new UDPSteps()
                {
                    WorkFlowStepName = p.WorkFlowStepName,
                    WorkFlowStepNo = p.WorkFlowStepNo,
                }).ToList();
            foreach (var r in list.List)
            {
                foreach (var s in list.Steps)
                {
                    // Adds one entry per step in Steps order, so StepUsers[i] matches Steps[i];
                    // user names A, B, A become "A,B", and a step with no users adds an empty
                    // string.
                    r.StepUsers.Add(string.Join(",", r.Steps.Where(p => p.WorkFlowStepNo == s.WorkFlowStepNo).Select(p => p.UserName).Distinct().ToList()));
                }
            }
        }
    }
}
