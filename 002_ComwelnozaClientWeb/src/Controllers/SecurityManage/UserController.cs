/*
 * Serves the user pages; before rendering, Index resolves the logged-in user's model from the
 * session and collects its permissions.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models.enums;
using Com._welnoza.ClientWeb.ViewModel.SecurityManage.Permission;
using Com._welnoza.ClientWeb.ViewModel.SecurityManage.Role;
using Com._welnoza.ClientWeb.ViewModel.SecurityManage.User;
using Com.ServerBasedApplication.Shared.SessionManage;
using System;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers.SecurityManage
{
    /// <summary>
    /// 用户管理控制器
    /// </summary>
    public class UserController : BaseController
    {
        /// <summary>
        /// 首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            // The session id comes from the LoginSessionKey entry of the Session configuration
            // section; if that section is absent, the indexer runs on null and throws.
            UserModel um = SessionManage.GetUserModelBySessionId<UserModel>(((System.Collections.Specialized.NameValueCollection)System.Configuration.ConfigurationManager.GetSection("Session"))["LoginSessionKey"]);
            // Collects permissions through the shared entity context under the code F01; a null um
            // here throws.
            um.CollectAllPermission(entity, "F01");
            return View();
        }

        /// <summary>
        /// 首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index2()
        {
            // Unlike the sibling controllers, this calls View2 with the view model alone.
            return View2(new IndexViewModel());
        }

        /// <summary>
        /// 详细情况
        /// </summary>
        /// <returns></returns>
        public ActionResult UserModification(string user)
        {
            return PartialView();
        }
    }
}
