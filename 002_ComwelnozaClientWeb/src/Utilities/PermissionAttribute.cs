/*
 * An action filter that, when PermissionNo is set, lets the action run only if the logged-in
 * user's permission list contains that number. Otherwise it throws NoPermissionException carrying
 * the IsJson flag for its handler. An empty PermissionNo skips the check.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Models;

namespace Com._welnoza.ClientWeb.Utilities
{
    public class PermissionAttribute : ActionFilterAttribute
    {
        private string permissionNo;
        public string PermissionNo
        {
            get { return permissionNo; }
            set { permissionNo = value; }
        }

        private bool isJson;

        public bool IsJson
        {
            get { return isJson; }
            set { isJson = value; }
        }

        public override void OnActionExecuting(ActionExecutingContext actionContext)
        {
            if (!string.IsNullOrEmpty(PermissionNo))
            {
                // Expects a LoginUser in session under LOGIN_USER. If none is present, the as-cast
                // gives null and reading PermissionList throws NullReferenceException.
                var permissionList = (actionContext.HttpContext.Session[BaseController.LOGIN_USER] as LoginUser).PermissionList;
                if (!permissionList.Contains(PermissionNo))
                {
                    throw new NoPermissionException(IsJson);
                }
            }
        }
    }

    public class NoPermissionException : Exception
    {
        public bool IsJson { get; set; }
        public NoPermissionException(bool isJson)
        {
            this.IsJson = isJson;
        }
    }
}
