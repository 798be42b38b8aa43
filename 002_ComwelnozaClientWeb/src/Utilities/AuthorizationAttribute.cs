using System;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Models;

namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// Lets a request through only when the session holds a signed-in staff user; anyone else goes
    /// to the login page, and a JSON action is answered with a JSON error instead. It runs as an
    /// authorization filter, so before the Permission filters that read the session user.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class AuthorizationAttribute : FilterAttribute, IAuthorizationFilter
    {
        protected virtual string SessionKey { get { return BaseController.LOGIN_USER; } }
        protected virtual string LoginUrl { get { return "/Account/Login"; } }

        public void OnAuthorization(AuthorizationContext filterContext)
        {
            // Actions marked [AllowAnonymous] (the print pages wkhtmltopdf fetches with the user's guid) pass too.
            if (filterContext.HttpContext.Session[SessionKey] != null || filterContext.ActionDescriptor.IsDefined(typeof(AllowAnonymousAttribute), true))
            {
                return;
            }
            ReflectedActionDescriptor action = filterContext.ActionDescriptor as ReflectedActionDescriptor;
            if (filterContext.HttpContext.Request.IsAjaxRequest() || (action != null && typeof(JsonResult).IsAssignableFrom(action.MethodInfo.ReturnType)))
            {
                // Failure codes are below zero, as JsonMessage's rule says.
                filterContext.Result = new JsonResult { Data = new JsonMessage { Code = -1, Message = "登录已超时，请重新登录" }, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
                return;
            }
            filterContext.Result = new RedirectResult(LoginUrl + "?returnUrl=" + System.Web.HttpUtility.UrlEncode(filterContext.HttpContext.Request.RawUrl));
        }
    }

    /// <summary>The same check for the customer portal: a signed-in portal customer, else the portal login.</summary>
    public class PortalAuthorizationAttribute : AuthorizationAttribute
    {
        protected override string SessionKey { get { return BaseController.PORTAL_LOGIN_USER; } }
        protected override string LoginUrl { get { return "/Portal/Account"; } }
    }
}
