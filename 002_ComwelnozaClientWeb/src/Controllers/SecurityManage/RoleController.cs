/*
 * Serves the role pages: two full-page entry points and a partial view for editing a role.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models.enums;
using Com._welnoza.ClientWeb.ViewModel.SecurityManage.Permission;
using System;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers.SecurityManage
{
    /// <summary>
    /// 角色管理控制器
    /// </summary>
    public class RoleController : BaseController
    {
        /// <summary>
        /// 首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            // Plain full-page view with no model.
            return View();
        }

        /// <summary>
        /// 首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index2()
        {
            // Passes a new IndexViewModel and an empty string to BaseController.View2.
            return View2(new IndexViewModel(), string.Empty);
        }

        /// <summary>
        /// 详细情况
        /// </summary>
        /// <returns></returns>
        public ActionResult RoleModification(string group)
        {
            // Returns the partial view with neither a model nor ViewData set by this action.
            return PartialView();
        }
    }
}
