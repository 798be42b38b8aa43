/*
 * Serves the quotation pages: full-page entry points, a measurement partial view, and the
 * Quotation editor. The editor exposes the caller's permission flags to the view as booleans and
 * builds its model from the record id, the tree node id and the report statement.
 */
using Com._welnoza.ClientWeb.Models.enums;
using Com._welnoza.ClientWeb.ViewModel.SecurityManage.Permission;
using Com._welnoza.ClientWeb.ViewModel.SupplierManage.Quotation;
using System;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers.SupplierManage
{
    /// <summary>
    /// 报价控制器
    /// </summary>
    public class QuotationController : BaseController
    {
        /// <summary>
        /// 默认首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// 默认首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index2()
        {
            // Passes a new IndexViewModel and an empty string to BaseController.View2.
            return View2(new IndexViewModel(), string.Empty);
        }

        /// <summary>
        /// 跳转量尺页面
        /// </summary>
        /// <returns></returns>
        public ActionResult Format()
        {
            // Returns the measurement partial view with no model.
            return PartialView();
        }

        /// <summary>
        /// 跳转量尺页面
        /// </summary>
        /// <returns></returns>
        public ActionResult Quotation(int id = -1, int treeNodeId = -1, PermissionAction action = PermissionAction.DCPU3oHFGC, Statement ReportCategory = Statement.面业加工检验记录17)
        {
            // Omitted query values fall back to id and treeNodeId of -1, action DCPU3oHFGC and
            // ReportCategory 面业加工检验记录17. The ReportCategory parameter is typed Statement, not the
            // ReportCategory enum. Each flag below becomes a ViewData boolean keyed by its name.
            ViewData[PermissionAction.有Bl上1GaI4.ToString()] = action.HasFlag(PermissionAction.有Bl上1GaI4);
            ViewData[PermissionAction.查看c5rXEBq.ToString()] = action.HasFlag(PermissionAction.查看c5rXEBq);
            ViewData[PermissionAction.新增IkunnT.ToString()] = action.HasFlag(PermissionAction.新增IkunnT);
            ViewData[PermissionAction.修改Ib0yaDb.ToString()] = action.HasFlag(PermissionAction.修改Ib0yaDb);
            ViewData[PermissionAction.删除xuM6OUw.ToString()] = action.HasFlag(PermissionAction.删除xuM6OUw);
            ViewData[PermissionAction.有EuYmow1.ToString()] = action.HasFlag(PermissionAction.有EuYmow1);
            ViewData[PermissionAction.技术BJv5VHX.ToString()] = action.HasFlag(PermissionAction.技术BJv5VHX);
            ViewData[PermissionAction.材料UrnIZ5Y.ToString()] = action.HasFlag(PermissionAction.材料UrnIZ5Y);
            // CreateInstance receives the -1 defaults unchanged when the request omits them.
            return PartialView(QuotationModificationViewModel.CreateInstance(id, treeNodeId,ReportCategory));
        }
    }
}
