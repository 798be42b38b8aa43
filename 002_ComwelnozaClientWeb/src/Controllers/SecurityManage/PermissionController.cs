/*
 * Serves the permission pages: Index and Index2 render the full pages, while
 * GetPermissionByGroupNo turns a combined PermissionAction value into eight ViewData booleans that
 * its partial view reads.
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
    /// 权限管理控制器
    /// </summary>
    public class PermissionController : BaseController
    {
        /// <summary>
        /// 权限首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            // Renders the default view with no model.
            return View();
        }

        /// <summary>
        /// 权限首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index2()
        {
            // Hands BaseController.View2 a fresh, empty IndexViewModel and an empty string as its
            // second argument.
            return View2(new IndexViewModel(), string.Empty);
        }
        /// <summary>
        /// 通过权限组查询其可用的权限
        /// </summary>
        /// <param name="groupno"></param>
        /// <returns></returns>
        public ActionResult GetPermissionByGroupNo(string groupno,PermissionAction group)
        {
            // Each of the eight lines tests one flag with HasFlag and stores the result under that
            // flag's own name. If group holds two of the flags, exactly those two keys hold true
            // and the other six hold false.
            ViewData[PermissionAction.有Bl上1GaI4.ToString()] = group.HasFlag(PermissionAction.有Bl上1GaI4);
            ViewData[PermissionAction.查看c5rXEBq.ToString()] = group.HasFlag(PermissionAction.查看c5rXEBq);
            ViewData[PermissionAction.新增IkunnT.ToString()] = group.HasFlag(PermissionAction.新增IkunnT);
            ViewData[PermissionAction.修改Ib0yaDb.ToString()] = group.HasFlag(PermissionAction.修改Ib0yaDb);
            ViewData[PermissionAction.删除xuM6OUw.ToString()] = group.HasFlag(PermissionAction.删除xuM6OUw);
            ViewData[PermissionAction.有EuYmow1.ToString()] = group.HasFlag(PermissionAction.有EuYmow1);
            ViewData[PermissionAction.技术BJv5VHX.ToString()] = group.HasFlag(PermissionAction.技术BJv5VHX);
            ViewData[PermissionAction.材料UrnIZ5Y.ToString()] = group.HasFlag(PermissionAction.材料UrnIZ5Y);
            return PartialView();
        }
    }
}
